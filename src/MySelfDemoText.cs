/*
 * Starts, pauses, resumes and stops screen recording through the ShareREC plugin from UI buttons,
 * and plays the last local recording in a VideoPlayer. IsRecording changes only in the plugin's
 * started and stopped callbacks. Until the start callback has fired, pause/resume presses are
 * ignored. Escape quits the application.
 */
using UnityEngine;
using cn.sharerec;
using UnityEngine.UI;

public class MySelfDemoText : MonoBehaviour
{
    public Text text;
    /// <summary>
    /// Set from ShareREC's start and stop callbacks, not at the moment the buttons are pressed.
    /// </summary>
    bool IsRecording;
    [SerializeField]
    private UnityEngine.Video.VideoPlayer player;
    [SerializeField]
    private RawImage img;
    [SerializeField]
    private ShareREC rec;
    /// <summary>
    /// True means the next press pauses. It starts true, so the first press after recording starts
    /// pauses.
    /// </summary>
    private bool pauseOnNextPress = true;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    /**
 * 点击 开始录制
 */
    public void OnBtnStart()
    {
        if (ShareREC.IsAvailable())
        {
            TestUI.Log("开始录制视频了!");
            // The handler is assigned before StartRecorder is called, so it is in place when the
            // plugin reports the start.
            ShareREC.OnRecorderStartedHandler = new ShareREC.OnRecorderStarted(OnRecorderStartedHandler);
            ShareREC.StartRecorder();
        }
        else
        {
            TestUI.Log("无法录制视频,ShareREC未正确激活!");
        }
    }

    void OnRecorderStartedHandler()
    {
        IsRecording = true;
    }

    /**
*点击暂停/继续
*/
    public void OnBtnPauseOrResume()
    {
        if (IsRecording)
        {
            // It flips after each press while recording.
            if (pauseOnNextPress)
            {
                OnBtnPause();
            }
            else
            {
                OnBtnResume();
            }
            pauseOnNextPress = !pauseOnNextPress;
        }
    }


    /**
    * 点击 暂停
    */
    void OnBtnPause()
    {
        ShareREC.PauseRecorder();
        // The label now names what the next press will do.
        text.text = "继续";
    }

    /**
* 点击 继续
*/
    void OnBtnResume()
    {
        ShareREC.ResumeRecorder();
        text.text = "暂停";
    }

    /**
* 点击 停止录制
*/
    public void OnBtnStop()
    {
        if (ShareREC.IsAvailable())
        {
            TestUI.Log("停止录制视频了!");
            ShareREC.OnRecorderStoppedHandler = new ShareREC.OnRecorderStopped(OnRecorderStoppedHandler);
            ShareREC.StopRecorder();
        }
    }

    void OnRecorderStoppedHandler()
    {
        // Once this runs, OnBtnPauseOrResume does nothing until a new recording has started.
        IsRecording = false;
    }

    /// <summary>
    /// 点击播放视频
    /// </summary>
    public void test()
    {
        img.gameObject.SetActive(true);
        // With no local videos the method returns after showing the image, so nothing plays.
        // Otherwise the last id in the list is played.
        long[] LocalVideoIds = ShareREC.ListLocalVideos();
        if (LocalVideoIds.Length == 0)
        {
            return;
        }
        string path = ShareREC.GetLocalVideoPath(LocalVideoIds[LocalVideoIds.Length - 1]);
        player.url = path;
        TestUI.Log("开始播放！" + path);
        TestUI.Log("播放：1");
        // Play errors are caught and only logged; the numbered logs show how far the call got.
        try
        {
            TestUI.Log("播放：2");
            player.Play();
            TestUI.Log("播放：3");
        }
        catch (System.Exception ex)
        {
            TestUI.Log(ex.Message);
        }
    }

    /// <summary>
    /// 停止播放视频
    /// </summary>
    public void StopVideo()
    {
        TestUI.Log("停止播放！");
        img.gameObject.SetActive(false);
        // Hiding the image and stopping the player undo what test turned on.
        player.Stop();
    }
}
