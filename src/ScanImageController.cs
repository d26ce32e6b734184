/*
 * Runs ARCore augmented-image recognition. Image files are loaded into the session's image
 * database. While recognition is active, Update turns each newly tracked image into a visualizer
 * obtained from OnDiscernSucceed and stores it by database index. A visualizer is destroyed when
 * its image stops tracking or, if AutoClearTime is nonzero, by a timed AutoClear. A scan overlay
 * is shown whenever no stored image is tracking, and OnLostImage fires each time the overlay comes
 * back.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleARCore;

/// <summary>
/// 图像识别控制器
/// </summary>
public class ScanImageController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake replaces any earlier one.
    /// </summary>
    public static ScanImageController Instance;
    [Header("识别图像的提示UI对象")]
    public GameObject FitToScanOverlay;
    public Action OnLostImage;

    /// <summary>
    /// 是否激活图像识别 （只有当激活后 才会识别到图像）
    /// </summary>
    [HideInInspector]
    public bool isActive = false;


    /// <summary>
    /// 识别到图像回调 
    /// </summary>
    public Func<AugmentedImage, AugmentedImageVisualizer> OnDiscernSucceed;
    public Action<AugmentedImageVisualizer> OnImageTracking;
    public float AutoClearTime { get; set; }

    /// <summary>
    /// Maps an image's database index to the visualizer made for it, so each image has at most one
    /// visualizer at a time.
    /// </summary>
    private Dictionary<int, AugmentedImageVisualizer> m_Visualizers = new Dictionary<int, AugmentedImageVisualizer>();
    private List<AugmentedImage> m_TempAugmentedImages = new List<AugmentedImage>();
    /// <summary>
    /// Records whether the overlay is shown, so ShowOverlay reacts only to changes. It starts true,
    /// so a request to show the overlay before anything has changed does nothing.
    /// </summary>
    private bool isLost = true;
    void Awake()
    {
        Instance = this;//赋值单例 方法只能通过单例调用
    }
    /// <summary>
    /// 初始化方法
    /// </summary>
    public void Init()
    {
        
    }
    /// <summary>
    /// 类销毁回调
    /// </summary>
    void OnDestroy()
    {
       
    }
    void Start()
    {
         
    }
    /// <summary>
    /// 识别模式改变回调
    /// </summary>
    /// <param name="isScanPlane"></param>
    void OnScanModelChanged(bool isScanPlane)
    {
        if(isScanPlane)
        {
            UnActive();
        }
        else
        {
            Active();
        }
    }

    /// <summary>
    /// 激活图像识别，如果已经识别到有识别图像 则不显示扫描框
    /// </summary>
    public void Active()
    {
        // Plane detection is switched off while images are scanned.
        GetComponent<ARCoreSession>().SessionConfig.PlaneFindingMode = DetectedPlaneFindingMode.Disabled;
        TestUI.Log("扫图激活了");
        isActive = true;
        // With no stored visualizers the overlay asks the user to scan. Otherwise the existing
        // visualizers are shown again instead.
        if(m_Visualizers.Count==0)
        {
            FitToScanOverlay.SetActive(true);
        }
        else //图像显示结果更新
        {
            foreach(var v in m_Visualizers)
            {
                v.Value.Show = true;
            }
        }
       
    }
    /// <summary>
    /// 强制关闭图像识别 识别框不显示 不会识别到任何图像
    /// </summary>
    public void UnActive()
    {
        isActive = false;
        FitToScanOverlay.SetActive(false);
        // Resetting isLost to false means the first active frame afterwards with nothing tracked
        // shows the overlay again and fires OnLostImage.
        isLost = false;
        foreach (var v in m_Visualizers)
        {
            v.Value.Show = false;
        }
        
    }

    /// <summary>
    /// //添加图片文件
    /// </summary>
    /// <param name="filePath"></param>
    public void AddScanImage(string filePath)
    {
        
        // The image is added only after the coroutine has finished loading it, one or more frames
        // later.
        StartCoroutine(GetTexture2D(filePath, (tex) =>
        {
            AddImage(tex);
        }
            ));
    }

    void AddImage(Texture2D tex)
    {
        // The texture is stored under its file name in the image database of the session config
        // cached by ARCore's Android lifecycle manager. The returned index is only logged.
        var index = GoogleARCoreInternal.ARCoreAndroidLifecycleManager.Instance.m_CachedConfig.AugmentedImageDatabase.AddImage(tex.name, tex);
        TestUI.Log("添加识别图:" + tex.name + "  结果:" + index);
    }

    IEnumerator GetTexture2D(string url, Action<Texture2D> cb)
    {
        WWW www = new WWW(url);
        yield return www;
        // The texture and the error are read before Dispose, so neither is taken from the disposed
        // request.
        Texture2D tex = www.texture;
        string error = www.error;
        www.Dispose();
        // A missing or unreadable file adds nothing to the database.
        if (!string.IsNullOrEmpty(error))
        {
            Debug.LogError(error);
            yield break;
        }
        // Example: a url ending in "cards/logo.png" names the texture "logo.png".
        string fileName = Path.GetFileName(url);
        tex.name = fileName;
        if (cb != null)
        {
            cb(tex);
        }
    }

    /// <summary>
    /// Destroys every visualizer, not only the latest. Each new recognition schedules it anew,
    /// cancelling the call an earlier one scheduled.
    /// </summary>
    void AutoClear()
    {
        TestUI.Log("自动清理了");
        foreach(var k in m_Visualizers)
        {
            Destroy(k.Value.gameObject);
        }
        m_Visualizers.Clear();
    }


    
    void Update()
    {
        // While inactive or not tracking, the visualizers and the overlay stay as they are.
        if (!isActive)//是否激活
        {
            return;
        }
        if (Session.Status != SessionStatus.Tracking)
        {
            return;
        }
        // Only images whose tracking changed since the last query are returned, and they refill
        // the reused list.
        Session.GetTrackables<AugmentedImage>(m_TempAugmentedImages, TrackableQueryFilter.Updated);
        foreach (var image in m_TempAugmentedImages)
        {
            AugmentedImageVisualizer visualizer = null;
            m_Visualizers.TryGetValue(image.DatabaseIndex, out visualizer);
            if (image.TrackingState == TrackingState.Tracking) //图像已识别
            {
                TestUI.Log("识别到了图像:"+ image.Name);
                // A visualizer is created once per image. While one exists for that index, later
                // Tracking updates change nothing. Without an OnDiscernSucceed handler nothing is
                // created.
                if (visualizer == null && OnDiscernSucceed!=null)//生成识别图像效果   当位置无数据时
                {
                    visualizer = OnDiscernSucceed(image);

                    // The key can already exist when its stored visualizer is null or destroyed.
                    // The entry is then overwritten, because Add would throw on a duplicate key.
                    if (m_Visualizers.ContainsKey(image.DatabaseIndex))
                    {
                        m_Visualizers[image.DatabaseIndex] = visualizer;
                        TestUI.Log("集合赋值了:" + image.DatabaseIndex + "   "+ visualizer.Image.Name);
                    }
                    else                            
                    {
                        m_Visualizers.Add(image.DatabaseIndex, visualizer);
                        TestUI.Log("集合添加了:" + image.DatabaseIndex + "   " + visualizer.Image.Name);
                    }
                    // An AutoClearTime of zero turns timed clearing off. Invoke finds AutoClear by
                    // its name string, so renaming that method breaks the timer.
                    if(AutoClearTime!=0)
                    {
                        CancelInvoke("AutoClear");
                        Invoke("AutoClear", AutoClearTime);
                    }
                    
                }
            }
            else if (image.TrackingState == TrackingState.Stopped)//识别图丢失  可删除识别结果
            {
                TestUI.Log("丢失了图像" + image.Name);
                // Only the stopped image's entry is removed, so the same image gets a fresh
                // visualizer when it is tracked again.
                if (visualizer != null)
                {
                    m_Visualizers.Remove(image.DatabaseIndex);
                    Destroy(visualizer.gameObject);
                }
            }
            else
            {
                TestUI.Log("暂停了图像" + image.Name);
            }
        }


        // One tracking visualizer is enough to hide the overlay, and the early return skips the
        // show call below.
        foreach (var visualizer in m_Visualizers.Values)//遍历识别结果 判断是否已经识别到图像 且正在识别
        {
            if (visualizer.Image.TrackingState == TrackingState.Tracking)
            {
                ShowOverlay(false);
                return;
            }
        }
        ShowOverlay(true);
    }
    void ShowOverlay(bool isshow)
    {
        // Repeated calls with the same value do nothing, so OnLostImage fires once per loss rather
        // than every frame.
        if(isLost==isshow)
        {
            return;
        }
        isLost = isshow;
        FitToScanOverlay.SetActive(isLost);
        // The overlay comes back when no recognised image is tracked any more.
        if (isLost && OnLostImage != null)
        {
            OnLostImage();
        }
    }
}
