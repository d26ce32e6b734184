/*
 * Static helpers that capture pixels and write them to disk. A camera can be rendered off-screen
 * into a texture of a given size. Alternatively, coroutines started on ACoroutineManager read the
 * screen after the frame ends and hand the texture to a callback. Textures are encoded to JPG or
 * PNG and written either to a full path or to one built from folder and name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 屏幕截图工具脚本
/// </summary>
public class ScreenShotTools
{
    public static Texture2D GetTexture(Camera c, Vector2 startPos, Vector2 size)
    {
        // The camera draws its whole view into a render texture of the rect's size, which is read
        // from its corner.
        return CaptureScreen(c, new Rect(startPos.x, startPos.y, size.x, size.y));
    }
    public static Sprite GetSprite(Camera c, Vector2 size)
    {
        var texture2d = ScreenShotTools.CaptureScreen(c, new Rect(0, 0, size.x, size.y));
        TextureScale.Bilinear(texture2d, size);
        // Wraps the whole captured texture in a sprite pivoted at its bottom-left corner.
        return Sprite.Create(texture2d, new Rect(0, 0, size.x, size.y), Vector2.zero);
    }

    public static void SaveTextureJpg(Texture2D t, string fullPath)
    {
        var bytes = t.EncodeToJPG();
        File.WriteAllBytes(fullPath, bytes);
    }
    
    public static string SaveTextureJpg(Texture2D t, string url, string name)
    {
        var bytes = t.EncodeToJPG();
        // Joins folder and name with a forward slash, e.g. "dir" and "shot" give "dir/shot.jpg",
        // and returns that path.
        string fileFullName = url + "/" + name + ".jpg";
        File.WriteAllBytes(fileFullName, bytes);
        return fileFullName;
    }

    public static string SaveTexturePng(Texture2D t, string url, string name)
    {
        string fileFullName = url + "/" + name + ".png";
        // Delegates to the single-path overload below.
        SaveTexturePng(t, fileFullName);
        return fileFullName;
    }

    public static void SaveTexturePng(Texture2D t, string fileFullName)
    {
        var bytes = t.EncodeToPNG();
        File.WriteAllBytes(fileFullName, bytes);
    }

    public static void CaptureFullScreen(Action<string,Texture2D> callBack, string fileName)
    {
        // Returns at once; the file is written and callBack called only at the end of the frame.
        ACoroutineManager.StartCoroutineTask(IE_CaptureFullScreen(callBack, fileName));
    }

    private static IEnumerator IE_CaptureFullScreen(Action<string, Texture2D> callBack, string fileName)
    {
        Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        // ReadPixels has to wait until the frame has finished rendering, or it reads an unfinished
        // image.
        yield return new WaitForEndOfFrame();
        screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenShot.Apply();

        // fileName is used as the complete file path.
        ScreenShotTools.SaveTexturePng(screenShot, fileName);

        callBack.Invoke(fileName, screenShot);
    }


    public static void CaptureScreen(Action<Texture2D, System.Object> action, System.Object o=null)
    {
        ACoroutineManager.StartCoroutineTask(IE_CaptureScreen(action, o));
    }


    private static IEnumerator IE_CaptureScreen(Action<Texture2D, System.Object> action, System.Object o=null)
    {
        Texture2D screenShot;
        Rect rect;
        // Only a boxed Rect in o selects a region, with its width and height truncated for the
        // texture size. Anything else captures the whole screen, and o is passed back to the
        // action unchanged.
        if (o!=null && o is Rect)
        {
            rect = (Rect)o;
            screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        }
        else
        {
            rect = new Rect(0, 0, Screen.width, Screen.height);
            screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        }

        yield return new WaitForEndOfFrame();
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();
        action(screenShot, o);
    }

    /// <summary>
    /// 截取指定区域的图片
    /// </summary>
    /// <param name="came"></param>
    /// <param name="r"></param>
    /// <returns></returns>
    public static Texture2D CaptureScreen(Camera came, Rect r)
    {
        //创建一个RenderTexture对象
        RenderTexture rt = new RenderTexture((int)r.width, (int)r.height, 24);
        //临时设置相关相机的targetTexture为rt, 并手动渲染相关相机
        came.targetTexture = rt;
        came.Render();
        //激活这个rt, 并从中中读取像素。
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)r.width, (int)r.height, TextureFormat.RGB24, false);//注意：这个纹理很占内存的
        screenShot.ReadPixels(new Rect(0, 0, r.width, r.height), 0, 0);
        screenShot.Apply();

        // Resetting the target and the active texture lets the camera draw to the screen again
        // before the render texture is destroyed.
        came.targetTexture = null;
        RenderTexture.active = null;
        GameObject.Destroy(rt);
        return screenShot;
    }
}
