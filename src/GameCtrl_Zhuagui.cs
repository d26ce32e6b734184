/*
 * Runs a catch game. At start it reads config.txt from a folder that depends on the host flag,
 * parses the model list inside it and starts background music. It then loads each model from its
 * own .lk AssetBundle and keeps every model hidden. One model at a time is shown at a random spot.
 * Tapping it opens its info panel, and after a delay it is hidden and the next one is scheduled.
 * Any config failure shows an error dialog and returns to the host after three seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using BraleVel;
using System.Security.Cryptography;
using UnityEngine.Networking;
using System.Collections;

public class GameCtrl_Zhuagui : MonoBehaviour
{
    public UICtrl_ZhuaGui myUiCtrl;
    /// <summary>
    /// Used as a folder prefix: config, bundle and music file names are appended to it with no
    /// separator, so it has to end with one.
    /// </summary>
    private string FilePath;
    [SerializeField]
    private string TestPath;
    public LKARConfig MyConfig;
    public Dictionary<string, LKARModelInfo> MyModelInfos;
    public List<FengDu_Gui> OhMyGui;
    /// <summary>
    /// Position in OhMyGui of the model on show; ShowNextModel increments it before use.
    /// </summary>
    private int _currentIndex;
    private FengDu_Gui _currentGui;
    private void Awake()
    {
        OhMyGui = new List<FengDu_Gui>();
        MyModelInfos = new Dictionary<string, LKARModelInfo>();
    }
    private void Start()
    {
        SDKManager.Instance.HideLoading();
        GetConfig();
    }

    public void GetConfig()
    {
        FilePath = SDKManager.Instance.GetFilePath();
        // Outside the host app the folder is persistentDataPath/zhuagui/ instead of the path the
        // SDK reports.
        if (!GameManager.Instance.ToEldeTix)
        {
            FilePath = Application.persistentDataPath + "/zhuagui/";
        }

        TestUI.Log("配置文件地址是:" + FilePath);

        if (!FileTools.CheckFile(FilePath, "config.txt"))
        {
            ExceptionLog.Instance.Log("配置文件不存在!");
            // Invoke calls ExitGame by name after 3 seconds, leaving the error dialog up until
            // then.
            Invoke("ExitGame", 3f);
            return;
        }

        string json = FileTools.LoadFile(FilePath, "config.txt");

        LKARConfig config = JsonMapper.ToObject<LKARConfig>(json); //解析配置

        // ModelInfos carries a second JSON string, which is parsed again below into the array of
        // model entries.
        if (config == null || config.ModelInfos.Equals(string.Empty))
        {
            ExceptionLog.Instance.Log("游戏配置解析出错!");
            Invoke("ExitGame", 3f);
            return;
        }

        MyConfig = config;

        LKARModelInfo[] modelInfos = JsonMapper.ToObject<LKARModelInfo[]>(MyConfig.ModelInfos); //解析多个有关资源的配置

        if (modelInfos == null || modelInfos.Length == 0)
        {
            ExceptionLog.Instance.Log("游戏配置解析出错!");
            Invoke("ExitGame", 3f);
            return;
        }

        if (!string.IsNullOrEmpty(MyConfig.BGMUrl))
        {
            AudioPlayer.Instance.SetBGMVolume(0.05f);//背景音乐音量只有0.05
            AudioPlayer.Instance.SetBGM(FilePath + MyConfig.BGMUrl);//播放背景音乐
        }
        StartCoroutine(LoadFileAsync(FilePath, modelInfos));
    }

    public void ExitGame()
    {
        AudioPlayer.Instance.StopBGM();
        SDKManager.Instance.ReturnToMain();
    }

    private void ShowNextModel()
    {
        // Wraps around the list: with 3 models, index 2 steps to 3 and is reset to 0.
        _currentIndex++;//根据下标每次生成一个新的模型
        if (_currentIndex >= OhMyGui.Count)
        {
            _currentIndex = 0;
        }
        _currentGui = OhMyGui[_currentIndex];
        _currentGui.Active(); //Local position需要的是XZ的
        // X and Z each come from GetRandomFloat, which keeps them at least 1 unit from zero. Y is
        // fixed at -0.6.
        _currentGui.RestPos(new Vector3(GetRandomFloat(3f, -3f, 1f), -0.6f, GetRandomFloat(3f, -3f, 1f)));//1到3,每个生成的新的点不会超过3
    }
    private void OnCatch()
    {
        _currentGui.Unactive();
        _currentGui = null;
        // The next model appears 2 to 5 seconds after the catch. During that gap _currentGui is
        // null.
        Invoke("ShowNextModel", Random.Range(2f, 5));
    }

    IEnumerator LoadFileAsync(string filePath, LKARModelInfo[] infos)
    {
        for (int i = 0; i < infos.Length; i++) //根据个数生成模型
        {
            // Bundles load one after another; each yield waits for the current file before the
            // next starts.
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(filePath + infos[i].ModelName + ".lk");//加载AssetBundle
            yield return request;
            AssetBundle ab = request.assetBundle;
            GameObject obj = GameObject.Instantiate(ab.mainAsset as GameObject);//从AssetBundle实例化Prefab
            obj.name = ab.mainAsset.name;
            // Dictionary.Add throws on a repeated ModelID, and the exception ends this coroutine
            // at that model.
            MyModelInfos.Add(infos[i].ModelID, infos[i]);
            FengDu_Gui fdg = obj.AddComponent<FengDu_Gui>();//给生成的每个对象都绑定相应的2d模型
            fdg.SetBgm(filePath + infos[i].MyBGMUrl);
            OhMyGui.Add(fdg);
            fdg.Id = infos[i].ModelID;
            // When the model leaves the camera view, HidePanel is called with its id.
            fdg.OnExitCameraEvent += this.HidePanel;
            // Every loaded model starts hidden; it becomes visible only when ShowNextModel
            // activates it.
            fdg.Unactive();
            ab.Unload(false);//卸载AssetBundle,false表示不卸载已经加载出来的资源
        }
        // Random.Range with ints excludes the upper bound. ShowNextModel steps past this index, so
        // the first model shown is the one after it.
        _currentIndex = Random.Range(0, OhMyGui.Count);
        ShowNextModel();
    }

    /// <summary>
    /// Draws from Random.Range(min, max) and pushes values closer to zero than abs outward by abs.
    /// With abs 1, 0.4 becomes 1.4 and -0.4 becomes -1.4, and exactly 0 becomes -1. For the (3, -3,
    /// 1) call this gives magnitudes between 1 and 3.
    /// </summary>
    private float GetRandomFloat(float min, float max, float abs)
    {
        float rst = Random.Range(min, max);
        if (Mathf.Abs(rst) < abs)
        {
            rst += rst > 0 ? abs : -abs;
        }
        return rst;
    }
    public void HidePanel(string id)
    {
        myUiCtrl.HideInfoPanel(id);
    }

    private void Update()
    {
        // Only the first touch is read, and only on the frame it begins.
        if (Input.touchCount < 1)
            return;

        Touch touch = Input.GetTouch(0);
        if (touch.phase == TouchPhase.Began)
        //判定单击非常简单。玩家通常是会拿着设备一只手操作, _所以可以用 Input.touchCount_ 检测屏幕上有几个手指来确定玩家的操作。 只要是单手操作，那基本上touchCount的值一定(0,1,2)其中之一，再加上判定方法：touch.phase==TouchPhase.Began。
        {
            RaycastHit hit;
            // Tapping empty space, or any object that is not an active model, closes the info
            // panel.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit))
            {
                FengDu_Gui fdg = hit.collider.GetComponent<FengDu_Gui>();
                if (fdg != null && fdg.IsActive)
                {
                    fdg.OnClick();
                    LKARModelInfo modelInfo = MyModelInfos.TryGet(fdg.Id);
                    if (modelInfo != null)
                    {
                        myUiCtrl.ShowInfoPanel(fdg.Id, modelInfo.Title, modelInfo.Info);
                    }
                    // OnCatch hides the current model 3 to 6 seconds after the tap and then
                    // schedules the next one.
                    Invoke("OnCatch", Random.Range(3f, 6f));
                }
                else
                {
                    myUiCtrl.HideAll();
                }
            }
            else
            {
                myUiCtrl.HideAll();
            }
        }
    }
}
