/*
 * Captures the screen into one shared full-screen texture. A shot writes a single numbered JPG
 * into a folder under persistentDataPath. Recording keeps writing numbered frame JPGs to a path
 * the caller supplies. Record starts a coroutine that keeps capturing until StopRecord clears
 * IsRecord. The first frame is copied into RecordCtrl.FirstFrame whenever that slot is empty.
 * Reads happen after WaitForEndOfFrame, once the frame has finished rendering.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class ShotVideo : MonoBehaviour
{
    public float ScreenShotHeight = 500;
    public float ScreenShotWith = 500;
    public string PicSavePath = "test";
    [SerializeField]
    private Texture2D picture;

    private bool IsShot;//是否截图
    private bool IsRecord;//是否录屏
    /// <summary>
    /// Static, so frame numbers keep counting across recordings and across instances; nothing here
    /// resets them to 0.
    /// </summary>
    private static int RecordCount;
    /// <summary>
    /// Static counter for single shots, so names carry on from earlier captures, for example 0.jpg,
    /// then 1.jpg.
    /// </summary>
    private static int count = 0;
    private string Path = string.Empty;
    public string RecordPath = "test";
    private RenderTexture renderBuffer;
    //// Use this for initialization
    void Start()
    {
        picture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false, true);
        Path = Application.persistentDataPath + "/" + PicSavePath;
        // Creating the folder up front lets CaptureScreen write into it without checking.
        Directory.CreateDirectory(Path);
    }

    private bool StartRecord()
    {
        IsRecord = true;
        return IsRecord;
    }

    public bool StopRecord()
    {
        IsRecord = false;
        return IsRecord;
    }
    //开始

    public void Record(string path)
    {
        StartRecord();//SD卡读写权限
        TestUI.Log("录屏工具开始录屏");
        StartCoroutine(CaptureVideo(path, new Rect(0, 0, Screen.width, Screen.height)));
    }

    public void ShotScreen()
    {
        IsShot = true;
        StartCoroutine(CaptureScreen());
    }

    public IEnumerator CaptureScreen()
    {
        yield return new WaitForEndOfFrame();//等待帧结束再进行截屏操作
        picture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);//需要播放截屏的起始点，结束点，相当于拖动一个矩形框选中的屏幕区域
        picture.Apply();

        byte[] bytes = picture.EncodeToJPG();
        File.WriteAllBytes(Path + "/" + count.ToString() + ".jpg", bytes);
        count++;
        Debug.Log("Fin the work gender texture");
        // IsShot stays set for a further 0.1 seconds after the file is written.
        yield return new WaitForSeconds(0.1f);
        IsShot = false;
    }

    public IEnumerator CaptureVideo(string path, Rect rect)
    {
        while (IsRecord)
        {
            yield return new WaitForEndOfFrame();//等待帧结束再进行截屏操作
            picture.ReadPixels(rect, 0, 0);//需要播放截屏的起始点，结束点，相当于拖动一个矩形框选中的屏幕区域
            picture.Apply();
            if (RecordCtrl.Instance.FirstFrame == null)
            {
                // A copy: picture is overwritten by every later frame.
                RecordCtrl.Instance.FirstFrame = Instantiate(picture);
                TestUI.Log("赋值了第一帧图片");
            }

            byte[] bytes = picture.EncodeToJPG();
            // The path is used as a prefix with no separator added, so frame 12 is written as path
            // followed by CV12.jpg.
            File.WriteAllBytes(path + "CV" + RecordCount.ToString() + ".jpg", bytes);
            RecordCount++;
            // The wait is 1/15 of a second, so at most about 15 frames a second are written;
            // encoding and frame waits make the rate lower.
            yield return new WaitForSeconds(0.06666667f);
        }
    }
}
