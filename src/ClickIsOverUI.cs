/*
 * Answers whether a screen point or touch lies over UI, through a shared instance with three
 * overloads. The finger-ID version asks the current EventSystem directly. The position version
 * raycasts through every raycaster the EventSystem knows, and the canvas version raycasts through
 * that canvas's GraphicRaycaster alone.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//Android只有一个触控点
//IOS可以有多点触控
//获取触控点身上是否挂有UI脚本

//返回单击gameobject的射线检测结果,返回射线击中gameobject的信息
public class ClickIsOverUI 
{
    public static ClickIsOverUI Instance=new ClickIsOverUI();

    public ClickIsOverUI()
    {

    }
    /// <summary>
    /// 手机端，获取多点触控是否点击UI的结果
    /// </summary>
    /// <param name="fingerID"></param>
    /// <returns></returns>
    public bool IsPointerOverUIObject(int fingerID)//多点触控返回射线击中的gameobject
    {
        // Needs an active EventSystem in the scene, as do the other overloads.
        return EventSystem.current.IsPointerOverGameObject(fingerID);  //单点触控 不传值
    }
    /// <summary>
    /// 获得UI控件下触发鼠标螺旋的射线检测结果，point表示屏幕坐标系坐标
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public bool IsPointerOverUIObject(Vector2 screenPosition)
    {
        ////创建一个点击事件
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        ////传值
        eventData.position = new Vector2(screenPosition.x, screenPosition.y);
        // Any hit counts, so a non-graphic raycaster, for example a physics raycaster on a camera,
        // also makes this return true.
        List<RaycastResult> result = new List<RaycastResult>();
        //射线检测
        EventSystem.current.RaycastAll(eventData, result);
        return result.Count > 0;//发射射线如果结果数量大于0那么说明检测到ui上，因此返回true表示点击到ui上
    }
    /// <summary>
    /// 获得UI控件下触发鼠标输入的射线检测结果,point表示屏幕坐标系坐标
    /// 获得UIObject上触发touch（手指碰触）的射线检测结果，point表示屏幕坐标系坐标
    /// </summary>
    /// <param name="canvas"></param>
    /// <param name="screenPosition"></param>
    /// <returns></returns>
    public bool IsPointerOverUIObject(Canvas canvas, Vector2 screenPosition)
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = screenPosition;
        var uiRaycastResultCache = new List<RaycastResult>();
        // The canvas must carry a GraphicRaycaster on its own GameObject, and hits on other
        // canvases are not counted.
        var _graphicRaycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();
        _graphicRaycaster.Raycast(eventData, uiRaycastResultCache);
        return uiRaycastResultCache.Count > 0;
    }
}
