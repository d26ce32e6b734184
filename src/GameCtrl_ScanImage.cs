/*
 * Reads a JSON config and model asset bundles from a file path, registers the listed images for
 * scanning, and places models on an anchor when an image is recognized. GetConfig reads
 * config.txt. DecodeConfig then fills MyImageInfos and queues each image, and LoadPrefabs fills
 * MyPrefabs and MyModelInfos before GameStart turns scanning on. Each recognized image gets an
 * AugmentedImageVisualizer that builds either one PlayerController model or a stream of moving
 * copies. Only one anchor is kept at a time.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GoogleARCore;
using LitJson;
using BraleVel;
using UnityEngine;

/// <summary>
/// Holds the models placed over one recognized image; Show switches the single model and its
/// PlayerController on and off together.
/// </summary>
public class AugmentedImageVisualizer : MonoBehaviour
{
    public GameObject ARGameObject { get; set; }
    public AugmentedImage Image;

    private bool show = false;
    public bool Show
    {
        get { return show; }
        set
        {
            // Assigning the current value returns early, so Active and UnActive run only on a real
            // change.
            if(show == value)
            {
                TestUI.Log("return了");
                return;
            }
            show = value;
            // CreateMulteModels does not set ARGameObject; there Show changes only the flag.
            if (ARGameObject != null)
            {
                ARGameObject.SetActive(show);
                if (show)
                {
                    myPlayer.Active();
                }
                else
                {
                    myPlayer.UnActive();
                }
            }
        }
    }

    public PlayerController myPlayer;

    // Use this for initialization
    private void Start()
    {

    }

    /// <summary>
    /// 创建单个模型
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="image"></param>
    public PlayerController CreateSingleModel(GameObject obj, AugmentedImage image, LKARModelInfo modelInfo)
    {
        Image = image;
        // Parented to this visualizer, which sits under the image anchor, so the model follows the
        // anchor.
        ARGameObject = Instantiate(obj, transform);
        ARGameObject.gameObject.SetActive(true);
        ARGameObject.transform.position = transform.position;
        TestUI.Log("实例化了模型");
        myPlayer = ARGameObject.AddComponent<PlayerController>();
        myPlayer.CanDragMove = false;
        //设置大小
        float scale = modelInfo.Scale.Equals(string.Empty) ? 1f : UnityHelper.ToFloat(modelInfo.Scale);
        myPlayer.transform.localScale = new Vector3(scale, scale, scale);
        //设置最大最小大小
        myPlayer.MaxScale = modelInfo.MaxScale.Equals(string.Empty) ? 1.5f : UnityHelper.ToFloat(modelInfo.MaxScale);
        myPlayer.MiniScale = modelInfo.MinScale.Equals(string.Empty) ? 0.2f : UnityHelper.ToFloat(modelInfo.MinScale);
        myPlayer.ScaleSpeed = 0.1f;
        myPlayer.IsCute = false;
        // Show is set only after myPlayer exists, because its setter calls myPlayer.Active.
        Show = true;
        //预览动画
        var anim = ARGameObject.GetComponent<AnimationCtrl>();
        if (anim != null)
        {
            // AnimationImage takes priority; DefaultAnimation plays only when it is empty.
            anim.PlayOneClip(modelInfo.AnimationImage.Equals(string.Empty) ? modelInfo.DefaultAnimation : modelInfo.AnimationImage);
        }
        TestUI.Log("实例化了:"+ARGameObject.name);
        return myPlayer;
    }

    /// <summary>
    /// 创建多个模型
    /// </summary>
    /// <param name="prefab"></param>
    /// <param name="aImage"></param>
    /// <param name="imageInfo"></param>
    /// <param name="modelInfo"></param>
    public void CreateMulteModels(GameObject prefab, AugmentedImage aImage, LKScaneImageInfo imageInfo, LKARModelInfo modelInfo)
    {
        Image = aImage;
        StartCoroutine(AddModels(prefab, aImage, imageInfo, modelInfo));
    }

    private IEnumerator AddModels(GameObject prefab, AugmentedImage aImage, LKScaneImageInfo imageInfo, LKARModelInfo modelInfo)
    {
        // ModelCount is text and is converted again on every loop check.
        for (int i = 0; i < UnityHelper.ToInt32(imageInfo.ModelCount); i++)
        {
            GameObject obj = Instantiate(prefab, transform);
            //x,z随机
            float x = Random.Range(-aImage.ExtentX / 2, aImage.ExtentX / 2);
            float z = Random.Range(-aImage.ExtentZ / 2, aImage.ExtentZ / 2);
            obj.transform.localPosition = new Vector3(x, 0f, z);
            float scale = modelInfo.Scale.Equals(string.Empty) ? 1f : UnityHelper.ToFloat(modelInfo.Scale);
            obj.transform.localScale = new Vector3(scale, scale, scale);

            //自转
            obj.transform.rotation = Quaternion.LookRotation(aImage.CenterPose.up, obj.transform.forward);
            obj.SetActive(true);
            Vector3 dest = UnityHelper.ToVector3(imageInfo.MoveAxis);
            float time = UnityHelper.ToFloat(imageInfo.MoveTime);
            // Each copy moves by the MoveAxis offset from its own start, at constant speed, over a
            // random time between half of MoveTime and MoveTime.
            obj.transform.DOLocalMove(dest + obj.transform.localPosition, Random.Range(time / 2, time)).SetEase(Ease.Linear);
            // Random pauses of 0.03 to 0.5 seconds stagger when the copies appear.
            yield return new WaitForSeconds(Random.Range(0.03f, 0.5f));
        }
    }

}

/// <summary>
/// 扫描场景的控制器
/// </summary>
public class GameCtrl_ScanImage : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static GameCtrl_ScanImage Instance = null;
    public AugmentedImageVisualizer ImageVisualizerPrefab;
    private GameObject _currentAnchor;
    [SerializeField]
    private UICtrl_ScanImage uiCtrl;
    private string FilePath;
    /// <summary>
    /// 测试路径
    /// </summary>
    [SerializeField]
    private string TestPath;
    public LKARConfig MyConfig;
    public Dictionary<string, LKARModelInfo> MyModelInfos;
    public Dictionary<string, GameObject> MyPrefabs;
    public Dictionary<string, LKScaneImageInfo> MyImageInfos;
    /// <summary>
    /// 当前选中的模型
    /// </summary>
    private PlayerController currentPlayer;
    /// <summary>
    /// 当前操作的图
    /// </summary>
    private AugmentedImageVisualizer currentImage;

    /// <summary>
    /// Switching players deactivates the old one before activating the new one. Assigning the same
    /// player again does nothing.
    /// </summary>
    private PlayerController CurrentPlayer
    {
        get { return currentPlayer; }
        set
        {
            if (currentPlayer==value)
            {
                return;
            }
            if (currentPlayer != null)
            {
                currentPlayer.UnActive();
            }
            currentPlayer = value;
            if (currentPlayer != null)
            {
                currentPlayer.Active();
            }
        }
    }

    private void Awake()
    {
        Instance = this;
        MyModelInfos = new Dictionary<string, LKARModelInfo>();
        MyPrefabs = new Dictionary<string, GameObject>();
        MyImageInfos = new Dictionary<string, LKScaneImageInfo>();
    }

    // Use this for initialization
    void Start()
    {
        ScanImageController.Instance.OnDiscernSucceed += InstantiateImageModel;
        ScanImageController.Instance.OnLostImage += OnLostImage;
        RecordCtrl.Instance.OnExitRecord += OnExitRecord;
        TestUI.Log("监听成功!");
        GetConfig();
    }
    /// <summary>
    /// 获取游戏配置文件
    /// </summary>
    public void GetConfig()
    {
        FilePath = SDKManager.Instance.GetFilePath();
        // The SDK path is only used when ToEldeTix is set; any path must end with a separator,
        // since file names are appended directly.
        if (!GameManager.Instance.ToEldeTix)
        {
            FilePath = Application.persistentDataPath + "/ScanPlane/";
        }
        TestUI.Log("配置文件地址是:"+FilePath);
        // If the file is missing or fails to parse, ConfigError reports it and leaves the game
        // three seconds later.
        if(!FileTools.CheckFile(FilePath, "config.txt"))
        {
            ConfigError("配置文件不存在!");
            return;
        }
        string json = FileTools.LoadFile(FilePath, "config.txt");
        LKARConfig config = JsonMapper.ToObject<LKARConfig>(json);
        if (config == null || config.ModelInfos.Equals(string.Empty))
        {
            ConfigError("游戏配置解析出错!");
            return;
        }
        MyConfig = config;
        DecodeConfig(MyConfig);
    }

    /// <summary>
    /// 解析配置信息
    /// </summary>
    private void DecodeConfig(LKARConfig config)
    {
        if (!string.IsNullOrEmpty(MyConfig.BGMUrl))
        {
            AudioPlayer.Instance.SetBGM(FilePath + MyConfig.BGMUrl);
        }
        // An empty AutoClear gives 0; otherwise the converted text is handed to
        // ScanImageController.
        ScanImageController.Instance.AutoClearTime = config.AutoClear == string.Empty ? 0 : UnityHelper.ToFloat(config.AutoClear);
        //解析识别图信息
        LKScaneImageInfo[] imageInfos = JsonMapper.ToObject<LKScaneImageInfo[]>(MyConfig.ImageInfos);
        if (imageInfos == null || imageInfos.Length == 0)
        {
            ConfigError("识别图信息解析出错!");
            return;
        }
        for (int i = 0; i < imageInfos.Length; i++)
        {
            // A repeated image file name is skipped, so the first entry's info is kept and that
            // image is added for scanning only once.
            if (!MyImageInfos.ContainsKey(imageInfos[i].ImageFileName))
            {
                MyImageInfos.Add(imageInfos[i].ImageFileName, imageInfos[i]);
                // The image is passed as a file URL made from FilePath plus its file name.
                ScanImageController.Instance.AddScanImage("file://" + FilePath + imageInfos[i].ImageFileName);
            }
        }
        //解析模型信息
        LKARModelInfo[] modelInfos = JsonMapper.ToObject<LKARModelInfo[]>(MyConfig.ModelInfos);
        if (modelInfos == null || modelInfos.Length == 0)
        {
            ConfigError("模型信息解析出错!");
            return;
        }
        // GameStart runs only after every bundle has loaded, so scanning begins with all prefabs
        // ready.
        StartCoroutine(LoadPrefabs(FilePath, modelInfos, GameStart));
    }

    /// <summary>
    /// 配置文件出错
    /// </summary>
    /// <param name="info"></param>
    private void ConfigError(string info)
    {
        ExceptionLog.Instance.Log(info);
        // Invoke finds ExitGame by its name, so renaming that method silently breaks the delayed
        // exit.
        Invoke("ExitGame", 3);
    }

    public void ExitGame()
    {
        AudioPlayer.Instance.StopBGM();
        SDKManager.Instance.ReturnToMain();
    }

    IEnumerator LoadPrefabs(string filePath, LKARModelInfo[] infos, System.Action callback = null)
    {
        for (int i = 0; i < infos.Length; i++)
        {
            // Each bundle file is ModelName plus ".lk" under filePath, and the bundles load one
            // after another.
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(filePath + infos[i].ModelName + ".lk");
            yield return request;
            AssetBundle ab = request.assetBundle;
            // The main asset is copied into an inactive template kept in MyPrefabs. Unloading with
            // false keeps assets that were already loaded, so the template stays usable.
            GameObject prefab = Instantiate(ab.mainAsset as GameObject);
            prefab.name = ab.mainAsset.name;
            prefab.SetActive(false);
            // Dictionary.Add throws on a repeated ModelID, which ends the coroutine before the
            // callback runs.
            MyModelInfos.Add(infos[i].ModelID, infos[i]);
            MyPrefabs.Add(infos[i].ModelID, prefab);
            ab.Unload(false);
        }
        if (callback != null)
        {
            callback();
        }
    }

    public void GameStart()
    {
        ScanImageController.Instance.Active();
    }
    /// <summary>
    /// 实例化识别图对象
    /// </summary>
    /// <param name="aImage"></param>
    private AugmentedImageVisualizer InstantiateImageModel(AugmentedImage aImage)
    {
        //找到对应的识别图信息
        LKScaneImageInfo imageInfo = UnityHelper.TryGet(MyImageInfos, aImage.Name);
        if (imageInfo == null)
        {
            TestUI.Log("未获取到图像:"+aImage.Name);
            return null;
        }
        //从预制体组中找到对应的预制体信息
        GameObject prefab = UnityHelper.TryGet(MyPrefabs, imageInfo.ModelId);
        if (prefab == null)
        {
            TestUI.Log("未获取到预制体:"+aImage.Name);
            return null;
        }
        //找到对应的模型信息
        LKARModelInfo modelInfo = UnityHelper.TryGet(MyModelInfos, imageInfo.ModelId);
        if (modelInfo == null)
        {
            TestUI.Log("未获取到模型信息:"+aImage.Name);
            return null;
        }
        //实例化识别图对象
        Anchor anchor = aImage.CreateAnchor(aImage.CenterPose);
        anchor.name = aImage.Name;
        currentImage = Instantiate(ImageVisualizerPrefab, anchor.transform);

        // The previous anchor is destroyed, so only the most recently recognized image keeps its
        // models.
        if (_currentAnchor != null)
        {
            Destroy(_currentAnchor);
        }
        _currentAnchor = anchor.gameObject;

        //如果配的1则勾选模型，否则为多个
        if (imageInfo.ModelCount == "1")
        {
            CurrentPlayer = currentImage.CreateSingleModel(prefab, aImage, modelInfo);

            #region 播放BGM
            if (!modelInfo.MyBGMUrl.Equals(string.Empty))
            {
                // In single mode the sound loops and goes to the current player through PlaySound.
                // In multiple mode it goes to AudioPlayer without looping.
                AudioClipManager.PlaySound(FilePath + modelInfo.MyBGMUrl, true, PlaySound);
            }
            #endregion
        }
        else
        {
            TestUI.Log("创建n个模型");
            currentImage.CreateMulteModels(prefab, aImage, imageInfo, modelInfo);

            #region 播放BGM
            if (!modelInfo.MyBGMUrl.Equals(string.Empty))
            {
                AudioClipManager.PlaySound(FilePath + modelInfo.MyBGMUrl, false, AudioPlayer.Instance.PlaySound);
            }
            #endregion
        }
        // firstObj limits the teaching panel request to once per controller, and only when the
        // config says "show".
        if (firstObj&&MyConfig.ShowTeachPanel=="show")
        {
            uiCtrl.ShowTeachPanel();
            firstObj = false;
        }
        return currentImage;
    }

    bool firstObj = true;

    /// <summary>
    /// 异步加载音效
    /// </summary>
    private void PlaySound(bool isloop,AudioClip ac)
    {
        // Uses whichever player is current when the clip finishes loading.
        CurrentPlayer.PlaySound(isloop, ac);
    }

    /// <summary>
    /// 丢失识别图的事件
    /// </summary>
    public void OnLostImage()
    {
        // The anchor is hidden, not destroyed, and the background music stops.
        if (_currentAnchor!=null)
        {
            TestUI.Log("隐藏了模型"+ _currentAnchor.name);
            _currentAnchor.SetActive(false);
            AudioPlayer.Instance.StopBGM();
        }

    }

    private void OnExitRecord()
    {
        // Music resumes after recording only if the current image is still being tracked.
        if (_currentAnchor != null && currentImage.Image.TrackingState == TrackingState.Tracking)
        {
            AudioPlayer.Instance.PlayBGM();
        }
    }

}
