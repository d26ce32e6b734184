/*
 * Runs an AR model-placement mode. At Start it reads config.txt from a folder, parses the model
 * list from the config's ModelInfos JSON string, and loads each model flagged for plane scanning
 * from an asset bundle named after it. When loading ends, GameStart turns on plane scanning. While
 * no model is placed, a scanner tap places the chosen model on an anchor, with animation, scale
 * limits and optional music taken from its config entry. Losing the plane removes the model, and
 * config or loading errors log a message and return to the main scene after three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleARCore;
using DG.Tweening;
using BraleVel;
using LitJson;

public class GameCtrl_ScanPlane : BaseGameController
{
    public static GameCtrl_ScanPlane Instance = null;

    /// <summary>
    /// 需要扫描的模型的预制件
    /// </summary>
    [HideInInspector]
    public GameObject ScanPlanePrefab;

    public UICtrl_ScanPlane uiCtrl;
    /// <summary>
    /// 图片动画
    /// </summary>
    [HideInInspector]
    public string AnimtionName = "slow rhythm dance 07";

    [HideInInspector]
    public GameObject currentObj;

    private PlayerController currentplayer;
    private string FilePath;
    [SerializeField]
    private string TestPath;
    public LKARConfig MyConfig;
    public Dictionary<string, LKARModelInfo> MyModelInfos;
    /// <summary>
    /// Hidden, inactive clones of each loaded model's main asset, keyed by ModelName; placement
    /// instantiates from these.
    /// </summary>
    public Dictionary<string, GameObject> MyPrefabs;
    private LKARModelInfo CurrentModelInfo;
    /// <summary>
    /// Only the first successful placement opens the teach panel or the record buttons.
    /// </summary>
    private bool firstTap = true;
    private void Awake()
    {
        Instance = this;
        MyModelInfos = new Dictionary<string, LKARModelInfo>();
        MyPrefabs = new Dictionary<string, GameObject>();
    }

    private void Start()
    {
        // InstantiateModel returns false when it declines a tap because a model is already placed.
        ScanPlaneController.Instance.OnTap += InstantiateModel;
        ScanPlaneController.Instance.OnLostPlane += OnLostPlane;//失去平面
        RecordCtrl.Instance.OnExitRecord += OnExitRecord;
        TestUI.Log("监听成功!");

        GetConfig();
    }
    private void OnExitRecord()
    {
        // Background music resumes after recording only while a model is placed.
        if (currentObj != null)
        {
            AudioPlayer.Instance.PlayBGM();
        }
    }

    public void OnLostPlane()
    {
        if (currentObj != null)
        {
            // The player controller is deactivated before the anchor, and the model under it, are
            // destroyed; clearing both fields lets the next tap place a new model.
            currentplayer.UnActive();
            Destroy(currentObj.gameObject);
            currentObj = null;
            currentplayer = null;
        }
    }

    /// <summary>
    /// 获取配置文件
    /// </summary>
    public void GetConfig()
    {
        FilePath = SDKManager.Instance.GetFilePath();
        // The SDK path is used only when ToEldeTix is set; otherwise the config is read from
        // persistent storage.
        if (!GameManager.Instance.ToEldeTix)
        {
            FilePath = Application.persistentDataPath + "/ScanPlane/";
        }
        TestUI.Log("配置文件地址是:" + FilePath);
        // Each of the three checks below stops loading: a missing file, an unparsable config or
        // empty ModelInfos, and an empty model array.
        if (!BraleVel.FileTools.CheckFile(FilePath, "config.txt"))
        {
            ExceptionLog.Instance.Log("配置文件不存在!");
            Invoke("ExitGame", 3f);
            return;
        }

        string json = BraleVel.FileTools.LoadFile(FilePath, "config.txt");
        LKARConfig config = JsonMapper.ToObject<LKARConfig>(json);
        if (config == null || config.ModelInfos.Equals(string.Empty))//读取本地文件,没有找到的情况
        {
            ExceptionLog.Instance.Log("游戏配置解析出错!");
            Invoke("ExitGame", 3f);
            return;
        }
        MyConfig = config;
        // ModelInfos is itself a JSON string holding an array, so it is parsed a second time.
        LKARModelInfo[] infos = JsonMapper.ToObject<LKARModelInfo[]>(MyConfig.ModelInfos);
        if (infos == null || infos.Length == 0)
        {
            ExceptionLog.Instance.Log("游戏配置解析出错!");
            Invoke("ExitGame", 3f);
            return;
        }
        //判断背景音乐是否存在

        if (!string.IsNullOrEmpty(MyConfig.BGMUrl))
        {
            // The music file is resolved relative to the config folder.
            AudioPlayer.Instance.SetBGM(FilePath + MyConfig.BGMUrl);
        }
        // Bundles load one at a time in a coroutine, without blocking frames.
        StartCoroutine(LoadFileAsync(FilePath, infos));
    }

    public void ExitGame()
    {
        AudioPlayer.Instance.StopBGM();
        SDKManager.Instance.ReturnToMain();
    }

    private IEnumerator LoadFileAsync(string filePath, LKARModelInfo[] infos)
    {
        for (int i = 0; i < infos.Length; i++)
        {
            // Models not flagged with the exact string true, and names already loaded, are
            // skipped.
            if (infos[i].ScanPlane != "true" || MyPrefabs.ContainsKey(infos[i].ModelName))//已经实例化过对象了
            {
                continue;
            }
            // The bundle file is the folder, plus ModelName, plus .lk.
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(filePath + infos[i].ModelName + ".lk");

            yield return request;

            AssetBundle ab = request.assetBundle;
            // A missing or broken bundle file is skipped.
            if (ab == null)
            {
                continue;
            }
            // The first model that loads becomes the default for placement.
            if (CurrentModelInfo == null)
            {
                CurrentModelInfo = infos[i];
            }
            // The main asset is cloned and kept inactive as a template. The bundle is then
            // unloaded with false, which keeps the loaded assets alive.
            GameObject prefab = Instantiate(ab.mainAsset as GameObject);
            prefab.name = ab.mainAsset.name;
            prefab.SetActive(false);
            if (!MyModelInfos.ContainsKey(infos[i].ModelName))
            {
                MyModelInfos.Add(infos[i].ModelName, infos[i]);
                MyPrefabs.Add(infos[i].ModelName, prefab);
            }
            ab.Unload(false);
        }

        //所有模型都已经加载完毕
        GameStart();
    }

    public void GameStart()
    {
        // No model qualified or loaded: shown and left like the other config errors.
        if (CurrentModelInfo == null)
        {
            ExceptionLog.Instance.Log("游戏配置解析出错!");
            Invoke("ExitGame", 3f);
            return;
        }
        ScanPlaneController.Instance.Active();
        // Selects the default model's template for placement.
        ScanPlanePrefab = MyPrefabs[CurrentModelInfo.ModelName];
    }

    /// <summary>
    ///  根据模型名称 , 切换模型数据
    /// </summary>
    /// <param name="modelName"></param>
    public void ChangeModel(string modelName)
    {
        // Unknown names are ignored, leaving the current model selected.
        if (MyPrefabs.ContainsKey(modelName))
        {
            CurrentModelInfo = MyModelInfos[modelName];
            ScanPlanePrefab = MyPrefabs[modelName];
        }
    }

    private bool InstantiateModel(TrackableHit hit)
    {
        // One model at a time; OnLostPlane clears currentObj.
        if (currentObj != null)
        {
            return false;
        }

        // The inactive template is cloned, activated, and parented to a new anchor at the hit pose
        // so ARCore keeps it fixed to the plane.
        GameObject insModel = Instantiate(ScanPlanePrefab, hit.Pose.position, hit.Pose.rotation);
        insModel.SetActive(true);
        Anchor anchor = hit.Trackable.CreateAnchor(hit.Pose);
        insModel.transform.parent = anchor.transform;
        AnimationCtrl ctrl = insModel.GetComponent<AnimationCtrl>();
        if (ctrl != null)
        {
            // AnimationPlane is played, falling back to DefaultAnimation when it is empty.
            ctrl.PlayOneClip(CurrentModelInfo.AnimationPlane.Equals(string.Empty) ? CurrentModelInfo.DefaultAnimation : CurrentModelInfo.AnimationPlane);
        }

        currentplayer = insModel.AddComponent<PlayerController>();
        // Empty strings fall back to defaults: scale 1, maximum 1.5, minimum 0.2.
        float scale = CurrentModelInfo.Scale.Equals(string.Empty) ? 1f : UnityHelper.ToFloat(CurrentModelInfo.Scale);
        currentplayer.transform.localScale = new Vector3(scale, scale, scale);//缩放
        currentplayer.MaxScale = CurrentModelInfo.MaxScale.Equals(string.Empty) ? 1.5f : UnityHelper.ToFloat(CurrentModelInfo.MaxScale);
        currentplayer.MiniScale = CurrentModelInfo.MinScale.Equals(string.Empty) ? 0.2f : UnityHelper.ToFloat(CurrentModelInfo.MinScale);
        currentplayer.ScaleSpeed = 0.1f;//缩放速度
        currentplayer.IsCute = false;
        currentplayer.Active();
        // The anchor, not the model, is stored, so destroying it removes both.
        currentObj = anchor.gameObject;

        if (!CurrentModelInfo.MyBGMUrl.Equals(string.Empty))//播放背景音乐
        {
            // The loaded clip arrives in PlaySound, which passes it to the placed model's player
            // controller.
            AudioClipManager.PlaySound(FilePath + CurrentModelInfo.MyBGMUrl, true, PlaySound);
        }

        TestUI.Log("UnityLog:实例化了模型:" + insModel.name);

        if (firstTap)//第一次点击的话
        {
            uiCtrl.ShowTeachPanel();
            firstTap = false;
        }
        return true;
    }

    private void PlaySound(bool isloop, AudioClip ac)
    {
        currentplayer.PlaySound(isloop, ac);
    }

    private void ChangedConfig(bool isScanPlane)
    {

    }
}
