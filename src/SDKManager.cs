/*
 * Bridges Unity and the Android host activity through one instance kept across scenes. Capitalised
 * methods call the current activity through JNI when GameManager.ToEldeTix is set. Otherwise they
 * run locally, often by calling the matching receive method at once with a fixed result. Lowercase
 * methods take one string from the host and pass results on to GameCtrl_ARMain, RecordCtrl or
 * GameManager, so the same path runs in both modes. The Java objects are created lazily, so
 * nothing touches Android until an outgoing call needs it.
 */
using GoogleARCore;
using UnityEngine;
using LitJson;
using UnityEngine.SceneManagement;

public class SDKManager : MonoBehaviour
{
    public static SDKManager Instance;

    /// <summary>
    /// Looked up once and then cached. It needs the Android player, which is why most calls check
    /// ToEldeTix before using it.
    /// </summary>
    private AndroidJavaClass jc
    {
        get
        {
            if (currentClass == null)
            {
                currentClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }
            return currentClass;
        }
    }
    private AndroidJavaClass currentClass;

    /// <summary>
    /// Read once from UnityPlayer.currentActivity and cached; every outgoing call goes to this
    /// activity object.
    /// </summary>
    private AndroidJavaObject jo
    {
        get
        {
            if (currentObj == null)
            {
                currentObj = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            return currentObj;
        }
    }
    private AndroidJavaObject currentObj;
    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
    void Start()
    {

    }


    /// <summary>
    /// 跳转场景携带场景ID回调，因为当前所有配置都通过ID加载
    /// </summary>
    public void sendSceneId(string id)
    {
        TestUI.Log("UnityLog:收到安卓加载场景的消息:" + id);
        // An id equal to or past the build scene count, such as 5 when five scenes are listed,
        // shows a toast and returns to the main menu instead of loading.
        int sceneId = id.ToInt32();
        if (sceneId >= SceneManager.sceneCountInBuildSettings)
        {
            //编号不正确提示
            ShowToast("错误的场景ID:" + id);
            ReturnToMain();
            return;
        }
        SceneManager.LoadScene(sceneId);
    }

    public void switchTestLog(string show)
    {
        // Any value other than "show" turns the debug UI flag off.
        GameManager.Instance.DevelopBuild = show == "show";
    }

    /// <summary>
    /// 下载模型回调
    /// </summary>
    public void downloadComplete(string info)
    {
        TestUI.Log("UnityLog:收到安卓下载完成的消息:" + info);
        // Expects two comma-separated fields, which are passed as the two arguments of
        // DownLoadComplete.
        string[] resultInfo = info.Split(',');
        GameCtrl_ARMain.Instance.DownLoadComplete(resultInfo[0], resultInfo[1]);
    }

    /// <summary>
    /// 是否显示拍照引导页
    /// </summary>
    public void showPrompt(string show)
    {
        TestUI.Log("UnityLog:收到安卓的消息显示操作提示:" + show);
        // Any string other than "show" turns the prompt off.
        GameManager.Instance.ShotTeachPanel = show == "show" ? true : false;
    }

    /// <summary>
    /// 收到Bunner信息回调
    /// </summary>
    public void sendModelsInfo(string info)
    {
        TestUI.Log("UnityLog:收到安卓的消息长度为:" + info.ToCharArray().Length);
        GameCtrl_ARMain.Instance.SendModelsInfo(info);
    }

    /// <summary>
    /// /安卓回调麦克风权限
    /// </summary>
    public void getAudioPermission(string info)
    {
        TestUI.Log("UnityLog:收到安卓的消息:麦克风权限" + info);
        // RecordCtrl may not exist in the current scene; in that case the result is dropped.
        if (RecordCtrl.Instance != null)
        {
            RecordCtrl.Instance.SetMicPer(info);
        }
    }

    /// <summary>
    /// 发送消息：获取权限
    /// </summary>
    public bool CheckPermission()
    {
        //发送给安卓,检查SD卡权限和麦克风权限
        TestUI.Log("UnityLog:找安卓检查麦克风权限");
        // Outside the host app both permissions count as granted.
        if (GameManager.Instance.ToEldeTix)
        {
            return jo.Call<bool>("checkPermission");
        }
        return true;
    }

    /// <summary>
    /// 通知安卓端拉取模型
    /// </summary>
    public void GetCollectModelList()
    {
        //发送给安卓,让收藏页加载数据
        UnityEngine.Debug.Log("取了收藏列表");
        if (GameManager.Instance.ToEldeTix)
        {
            jo.Call("getCollectModelList");
        }
        else
        {
            // Without the host, an empty list goes straight into the receive path the host would
            // call.
            sendCollectModelsInfo(string.Empty);
        }
    }

    /// <summary>
    /// 收藏列表
    /// </summary>
    public void sendCollectModelsInfo(string info)
    {
        TestUI.Log("UnityLog:收到安卓的消息:sendCollectModelsInfo" + info.ToCharArray().Length);
        GameCtrl_ARMain.Instance.SendModelsInfo(info);
    }

    /// <summary>
    /// 收藏操作
    /// </summary>
    public void DoModelCollectorCancel(string mId)
    {
        if (GameManager.Instance.ToEldeTix)
        {
            jo.Call("doModelCollectorCancel", mId);
        }
        else
        {
            // Without the host, success is reported at once in the "id,true" form that
            // modelCollectResult parses.
            modelCollectResult(mId + ",true");
        }
    }

    /// <summary>
    /// 收藏的操作结果
    /// </summary>
    public void modelCollectResult(string info)
    {
        TestUI.Log("UnityLog:收藏操作结果:" + info);
        string[] resultInfo = info.Split(',');
        // Only the exact text "true" after the comma counts as success: "12,false" or "12,True"
        // both report failure for id 12.
        GameCtrl_ARMain.Instance.ModelCollectResult(resultInfo[0], resultInfo[1] == "true" ? true : false);
    }

    /// <summary>
    /// 拍照/录制视频传值
    /// </summary>
    public void StartResult(string filePath, bool isPhoto)
    {
        //发送给安卓,提供当前场景内的图片
        TestUI.Log("UnityLog:通知安卓拍照/录像了:" + (isPhoto == true ? "RESULT_PIC" : "RESULT_VIDEO") + filePath);

        if (GameManager.Instance.ToEldeTix)
        {
            // The second argument tells the host which kind of file it is: RESULT_PIC for a photo,
            // RESULT_VIDEO for a video.
            jo.Call("startResult", filePath, isPhoto == true ? "RESULT_PIC" : "RESULT_VIDEO");
        }
    }

    /// <summary>
    /// 返回
    /// </summary>
    public void ReturnToMain()
    {
        //发送给安卓,从场景ar返回主菜单
        TestUI.Log("UnityLog:返回了!");
        if (GameManager.Instance.ToEldeTix)
        {
            jo.Call("returnToMain");
        }
        else
        {
            // Outside the host, the first scene in the build list serves as the main menu.
            SceneManager.LoadScene(0);
        }
    }

    /// <summary>
    /// 隐藏加载界面
    /// </summary>
    public void HideLoading()
    {
        //发送给安卓,隐藏加载界面
        TestUI.Log("隐藏加载界面!");
        if (GameManager.Instance.ToEldeTix)
        {
            jo.Call("hideLoading");
        }
    }

    /// <summary>
    /// 发送消息：获取模型分类信息
    /// </summary>
    public string GetModelType()
    {
        TestUI.Log("UnityLog:找安卓get模型分类信息");
        if (GameManager.Instance.ToEldeTix)
        {
            return jo.Call<string>("getModelType");
        }
        // Without the host there are no categories, and an empty string is returned.
        return string.Empty;
    }

    /// <summary>
    /// 发送消息：获取模型信息 GetModelInfo
    /// bannerId:模型ID
    /// </summary>
    public void GetModelInfo(string bannerId)
    {
        //发送给安卓,获取bannerId对应模型的模型列表数据
        TestUI.Log("UnityLog:找安卓get模型信息" + bannerId);
        if (GameManager.Instance.ToEldeTix)
        {
            jo.Call("getModelInfo", bannerId);
        }
        else
        {
            // Without the host, the model info string held by GameCtrl_ARMain is fed back through
            // sendModelsInfo, in the same way the host would.
            sendModelsInfo(GameCtrl_ARMain.Instance.String_ModelInfo);
        }
    }

    /// <summary>
    ///  发送消息：下载模型
    /// </summary>
    public void DownLoadModel(string mId, string packName, string mVersion, string url, string mName, string sUrl)
    {
        // Without the host nothing is downloaded, and downloadComplete is not triggered from here.
        if (GameManager.Instance.ToEldeTix)
        {
            TestUI.Log("UnityLog:Unity可识别的路径为:" + Application.persistentDataPath);
            jo.Call("downloadModel", mId, packName, mVersion, url, mName, sUrl);
        }
    }

    /// <summary>
    /// 发送给unity，照片保存结果
    /// </summary>
    public void savePhotoResult(string result)
    {
        TestUI.Log("UnityLog:收到安卓保存照片的结果:" + result);
        if (RecordCtrl.Instance != null)
        {
            // The first argument marks the kind: true here for a photo, false in saveVideoResult
            // for a video.
            RecordCtrl.Instance.SaveResult(true, result);
        }
    }

    /// <summary>
    /// 发送给unity，录制视频的结果
    /// </summary>
    public void saveVideoResult(string result)
    {
        TestUI.Log("UnityLog:收到安卓保存视频的结果:" + result);
        if (RecordCtrl.Instance != null)
        {
            RecordCtrl.Instance.SaveResult(false, result);
        }
    }

    /// <summary>
    /// 向安卓的当前Acitivity申请截图地址（以及生成图片）
    /// </summary>
    public string GenerateFilename()
    {
        TestUI.Log("发送消息：从安卓端获取截图名称");
        if (GameManager.Instance.ToEldeTix)
        {
            return jo.Call<string>("generateFilename");
        }
        else
        {
            // Without the host, the screenshot goes to a fixed file under persistentDataPath.
            return Application.persistentDataPath + "/Test.png";
        }
    }


    /// <summary>
    /// 向安卓的当前Acitivity申请录像地址
    /// </summary>
    public string GetVideoFilename()
    {
        TestUI.Log("发送消息：从安卓端获取录屏文件夹地址");
        if (GameManager.Instance.ToEldeTix)
        {
            return jo.Call<string>("getVideoFilename");
        }
        else
        {
            // The local video path is a folder ending in a slash, so file names can be appended to
            // it directly.
            return Application.persistentDataPath + "/test/";
        }
    }

    /// <summary>
    /// 发送消息：将录制的零散图片弄成视频
    /// </summary>
    public void MakeVideo()
    {
        TestUI.Log("发送消息：makeVideo");
        if (GameManager.Instance.ToEldeTix)
        {
            jo.Call("makeVideo");
        }
        else
        {
            // Without the host, no video is built; openVideo is called at once with a fixed local
            // file path.
            openVideo(Application.persistentDataPath + "/testVideo.mp4");
        }
    }

    /// <summary>
    /// 发送消息：保存视频
    /// </summary>
    public void SaveVideo(string videoPath)
    {
        //发送给安卓,获取当前ARvidio路径存储到系统图库
        TestUI.Log("发送消息：saveVideo:" + videoPath);
        if (GameManager.Instance.ToEldeTix)
        {
            jo.Call("saveVideo", videoPath);
        }
        else
        {
            // Without the host, the save is reported as a success at once through the same receive
            // method.
            saveVideoResult("success");
        }
    }

    /// <summary>
    /// 收到消息：视频已生成
    /// </summary>
    public void openVideo(string path)//打开视频
    {
        TestUI.Log("收到消息：openVideo:" + path);
        if (RecordCtrl.Instance != null)
        {
            RecordCtrl.Instance.MakeVidioComplete(path);
        }
    }

    /// <summary>
    /// 发送消息：保存照片
    /// </summary>
    public void SavePhoto(string iPath, string show)
    {
        //发送给安卓,保存图片到系统图库
        TestUI.Log("发送消息：savePhoto:" + iPath);
        if (GameManager.Instance.ToEldeTix)
        {
            jo.Call("savePhoto", iPath, show);
        }
        else
        {
            // Without the host, savePhotoResult is called with "success," followed by the show
            // value.
            savePhotoResult("success," + show);
        }
    }

    /// <summary>
    /// 发送消息：分享(targetName)
    /// </summary>
    public void ShareImageOrVideo(string targetName)
    {
        //发送给安卓
        TestUI.Log("发送消息：确认分享了!平台名：" + targetName);
        if (GameManager.Instance.ToEldeTix)
        {
            jo.Call("shareImageOrVideo", targetName);
        }
    }

    /// <summary>
    /// 发送消息，谈Toast
    /// </summary>
    public void ShowToast(string msg)
    {
        // The toast is created and shown inside runOnUiThread, so that work runs on the activity's
        // UI thread and not on Unity's.
        if (GameManager.Instance.ToEldeTix && jo != null)
        {
            AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");
            jo.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                AndroidJavaObject toast = toastClass.CallStatic<AndroidJavaObject>("makeText", jo, msg, 0);
                toast.Call("show");
            }));
        }
    }

    public string GetFilePath()
    {
        if (GameManager.Instance.ToEldeTix)
        {
            return jo.Call<string>("getFilePath");
        }
        else
        {
            // Without the host, files are looked up under persistentDataPath/bat/.
            return Application.persistentDataPath + "/bat/";
        }
    }

    public void SetCM(string mid)
    {
        TestUI.Log("实例化了:" + mid);
        if (GameManager.Instance.ToEldeTix)
        {
            jo.Call("setCM", mid);
        }
    }

    /// <summary>
    /// The ARCore status is passed on to the host as the text of its enum name.
    /// </summary>
    public void InstallOrUpdateARCore(ApkAvailabilityStatus msg)
    {
        TestUI.Log("installOrUpdateARCore:" + msg);
        installOrUpdateARCore(msg.ToString());
    }
    /// <summary>
    /// 关闭当前界面
    /// </summary>
    private void closeCurrent()
    {
    }

    /// <summary>
    /// 安装ARCore,也包括其dependences
    /// </summary>
    private void installOrUpdateARCore(string msg)
    {
        TestUI.Log("installOrUpdateARCore:" + msg);
        if (GameManager.Instance.ToEldeTix)
        {
            jo.Call("installOrUpdateARCore", msg);
        }
    }
}
