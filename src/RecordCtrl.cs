/*
 * Takes screenshots and screen recordings and passes each result file to SDKManager.StartResult. A
 * click on the record button runs OnClick, which renders the main camera to a PNG and reports it
 * with the photo flag set to true. StartRecording needs ShareREC to be available and microphone
 * permission. It then sets the cache folder, raises IsRecording and starts the recorder.
 * StopRecording registers OnRecorderStoppedHandler before it stops the recorder. That handler
 * finds the newest mp4 in the same cache folder and reports it with the flag set to false. While
 * IsRecording is set, screenshot clicks are ignored.
 */
using UnityEngine;
using cn.sharerec;
using System.IO;
using System;
using System.Linq;

public class RecordCtrl : MonoBehaviour
{
    [SerializeField]
    UI_ScreenShotPanel ssPanel;

    [SerializeField]
    UI_SharePanel sharePanel;

    [SerializeField]
    private RecordButton rButton;

    /// <summary>
    /// Set in Awake, so it holds whichever instance ran Awake last.
    /// </summary>
    public static RecordCtrl Instance = null;
    private bool isPhoto = false;
    private string tempCaptureScreenFilePath;
    private string tempRecordingPath;
    private string tempVidioFilePath;

    [HideInInspector]
    public Texture2D FirstFrame;

    /// <summary>
    /// 隐藏UI,用于录制视频
    /// </summary>
    public Action HideUI;

    /// <summary>
    /// 显示UI
    /// </summary>
    public Action ShowUI;

    /// <summary>
    /// 退出录制
    /// </summary>
    public Action OnExitRecord;

    /// <summary>
    /// Set only by StartRecording. While it is true, OnClick returns without capturing anything.
    /// Update clears it, but StopRecording does not.
    /// </summary>
    private bool IsRecording = false;

    private void Awake()
    {
        Instance = this;
        // The record button's click event is the only path in this class into OnClick.
        rButton.onClick += OnClick;
        dateTime = DateTime.Now;
    }

    private void Start()
    {
    }

    private void Update()
    {
        //这加的目的是方式这个方法调用过多
        if (IsRecording)
        {
            // Clearing the flag here does not stop the recorder. It only lets OnClick take
            // screenshots again.
            if (Input.GetButtonUp("Fire1"))
            {
                IsRecording = false;
            }
        }
    }

    public void ShowButton()
    {
        rButton.gameObject.SetActive(true);
    }

    public void HideButton()
    {
        rButton.gameObject.SetActive(false);
    }

    bool hasMicPer = false;
    public void SetMicPer(string info)
    {
        // Only the exact string "true" grants permission. Any other value, such as "True", makes
        // StartRecording ask SDKManager again.
        hasMicPer = (info == "true");
    }

    /// <summary>
    /// 开始录制视频
    /// </summary>
    public bool StartRecording()
    {
        TestUI.Log("调用了" );
        if (ShareREC.IsAvailable())
        {
            // Once permission is cached as true, later recordings skip the SDKManager check.
            if (!hasMicPer)
            {
                hasMicPer = SDKManager.Instance.CheckPermission();
                TestUI.Log("是否有麦克风权限:" + hasMicPer);
                if (!hasMicPer)
                {
                    TestUI.Log("没有麦克风权限,未成功开始录屏!");
                    return false;
                }
            }
            TestUI.Log("开始录制视频了!");
            // OnRecorderStoppedHandler searches this same folder path, so the two strings must
            // stay identical.
            ShareRECImpl.SetCacheFolder(Application.persistentDataPath + "/TempVideo");
            IsRecording = true;
            ShareREC.StartRecorder();
            return true;
        }
        TestUI.Log("无法录制视频,ShareREC未正确激活!");
        return false;
    }

    /// <summary>
    /// 停止录制视频
    /// </summary>
    public void StopRecording()
    {
        if (ShareREC.IsAvailable())
        {
            TestUI.Log("停止录制视频了!");
            // The handler is assigned before StopRecorder so that it is in place when the recorder
            // reports that it has stopped.
            ShareREC.OnRecorderStoppedHandler = OnRecorderStoppedHandler;
            ShareREC.StopRecorder();
        }
    }

    /// <summary>
    /// 停止视频会调用此方法
    /// </summary>
    private void OnRecorderStoppedHandler()
    {
        // When nothing is found, this is string.Empty, and it is still forwarded to StartResult.
        string videoPath = GetLastVideo(Application.persistentDataPath+"/TempVideo");
        SDKManager.Instance.StartResult(videoPath, false);
    }

    /// <summary>
    /// 该方法不安全，暂时没找到录屏视频保存路径的指定方法
    /// </summary>
    private string GetLastVideo(string path)
    {
        DirectoryInfo root = new DirectoryInfo(path);
        // If the folder does not exist, GetFiles throws DirectoryNotFoundException before the
        // ShareREC fallback is reached.
        FileInfo[] files = root.GetFiles();
        // 对数组进行排序(按照时间降序排序)
        files = files.OrderByDescending(X => X.CreationTime).ToArray();
        // Example: a.mp4 created at 10:00, b.mp4 at 10:05 and c.tmp at 10:06 sort as c.tmp, b.mp4,
        // a.mp4. c.tmp is skipped and b.mp4 is returned. The extension is lowercased, so ".MP4"
        // also matches.
        foreach (FileInfo file in files)
        {
            // 只去最新的一个mp4文件
            if (Path.GetExtension(file.FullName).ToLower() == ".mp4")
            {
                return file.FullName;
            }
        }

        // Used only when the folder holds no mp4 file. It takes the last id in the array that
        // ShareREC returns.
        long[] videos = ShareREC.ListLocalVideos();
        if (videos.Length == 0)
        {
            TestUI.Log("未获取到视频编号！");
            return string.Empty;
        }
        return ShareREC.GetLocalVideoPath(videos[videos.Length - 1]);
    }

    /// <summary>
    /// 保存(异步)
    /// </summary>
    public bool SaveClick()
    {
        return true;
    }

    public void SaveResult(bool photo, string result)
    {
    }

    /// <summary>
    /// 分享(异步)
    /// </summary>
    public bool ShareClick()
    {
        return true;
    }

    /// <summary>
    /// 保存相关图
    /// </summary>
    private void SavePhoto(string show)
    {
        TestUI.Log("保存了照片！");
    }

    private DateTime dateTime;
    public void MakeVidioComplete(string vidioPath)
    {
        TestUI.Log("合成完了视频：" + vidioPath);
    }

    
    /// <summary>
    /// 播放视频(暂时不需要)
    /// </summary>
    public void PlayVideo()
    {
    }

    /// <summary>
    /// 保存视频
    /// </summary>
    private void SaveVidio()
    {
    }

    public void OnClick()
    {
        if (IsRecording)
        {
            return;
        }

        // Thirteen digits: month, day, hour, minute, second and milliseconds. There is no year, so
        // two captures at the same instant of different years share a name.
        string photoName = DateTime.Now.ToString("MMddHHmmssfff");
        // Covers the whole screen in pixels, so the capture has full screen resolution.
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);

        Texture2D ScreenShot = ScreenShotTools.CaptureScreen(Camera.main, rect);

        //保存到手机
        string screenshotPath = Application.persistentDataPath + "/mirovio" + photoName + ".png";
        ScreenShotTools.SaveTexturePng(ScreenShot, screenshotPath);
        isPhoto = true;
        // true marks an image, while recordings are reported from OnRecorderStoppedHandler with
        // false.
        SDKManager.Instance.StartResult(screenshotPath, isPhoto);
    }


    /// <summary>
    /// 退出录制
    /// </summary>
    public void ExitRecord()
    {
        // ShowUI runs before OnExitRecord. Each is skipped if no handler is attached.
        if (ShowUI != null)
        {
            ShowUI();
        }
        if (OnExitRecord != null)
        {
            OnExitRecord();
        }
    }
}
