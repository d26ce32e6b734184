/*
 * Drives the AR placement scene. Model categories come from the SDK or an inspector string, and
 * model lists arrive as JSON through SendModelsInfo and are cached by mId in myModels. Clicking an
 * icon either asks the SDK to download the model, which answers through DownLoadComplete, or loads
 * its asset bundle into myPrefabs and makes it CurrentSelectModel. A tap on a scanned plane then
 * places a clone at an anchor and gives it a PlayerController that becomes CurrentPlayer. Joystick
 * and touch events act on CurrentPlayer, and tempModelId links a click to the later download
 * result and to the placement sound.
 */
using HedgehogTeam.EasyTouch;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class GameCtrl_ARMain : MonoBehaviour {

    /// <summary>
    /// Set in Awake; the most recently awoken instance is the one other scripts reach.
    /// </summary>
    public static GameCtrl_ARMain Instance;

    /// <summary>
    /// Keyed by mId. SendModelsInfo only adds entries and never replaces them, so flags changed
    /// later stay with the one cached object.
    /// </summary>
    private Dictionary<string, ARModelInfo_server> myModels;//模型的具体信息
    /// <summary>
    /// Prefabs loaded from bundles, keyed by mId, so picking the same model again skips the bundle
    /// load.
    /// </summary>
    private Dictionary<string, GameObject> myPrefabs;//缓存过的prefab

    [SerializeField]
    UICtrl_ARMain myUICtrl;
    public UI_OperationTipsPanel tipsPanel;
    public ETCJoystick joystick;

    GameObject _currentSelectModel;

    public GameObject CurrentSelectModel
    {
        get
        {
            return _currentSelectModel;
        }

        // The event fires only when the reference changes. Setting the same prefab twice raises
        // nothing, and setting null raises it with null.
        set
        {
            if(_currentSelectModel != value)
            {
                _currentSelectModel = value;
                if (OnSelectModelChanged != null)
                    OnSelectModelChanged(_currentSelectModel);
            }
        }
    }

    public Action<GameObject> OnSelectModelChanged;

    private PlayerController currentPlayer;
    public PlayerController CurrentPlayer
    {
        get
        {
            return currentPlayer;
        }
        // The previous player is deactivated first, which unhooks its pinch and twist handlers, so
        // only the current player reacts to those gestures.
        set
        {
            if (currentPlayer == value)
                return;
            if (currentPlayer != null)
                currentPlayer.UnActive();
            currentPlayer = value;
            currentPlayer.Active();

            if (currentPlayer != null)
            {
                // Placed instances are named with their mId, so the name works as the key into
                // myModels.
                TestUI.Log(currentPlayer.name + " 是否收藏:" + myModels.TryGet(CurrentPlayer.name).isCollected);
                OnCurrentPlayerChanged(currentPlayer.name);
            }
        }
    }

    List<GameObject> SceneModels;
    private void Awake()
    {
        // The collections are created here, before Start hooks up any event that could use them.
        Instance = this;

        myModels = new Dictionary<string, ARModelInfo_server>();
        myPrefabs = new Dictionary<string, GameObject>();
        SceneModels = new List<GameObject>();

    }
    // Use this for initialization
    void Start () {
        // Category JSON is loaded first; the SDK callbacks SendModelsInfo and DownLoadComplete
        // depend on the ids it brings.
        GetModelTypes();
        if (joystick != null)
        {
            joystick.onMove.AddListener(OnMove);
            joystick.onMoveEnd.AddListener(OnMoveEnd);
        }
        EasyTouch.On_SimpleTap += OnSimpleTap;
        EasyTouch.On_DoubleTap += OnDoubleTap;  

        ScanPlaneController.Instance.OnTap += InstantiateModel;
        ScanPlaneController.Instance.OnPlaneStateChanged += PlaneIsReady;
        ScanPlaneController.Instance.OnLostPlane += OnLostPlane;
        ScanPlaneController.Instance.OnPlaneRecover += OnPlaneRecover;

        OnSelectModelChanged += onSelectModelChanged;

        // While the teaching panel is shown, plane scanning waits until the first icon click;
        // otherwise scanning starts now.
        if (myUICtrl.ShowTeach())
        {
            firstObj = true;
        }
        else
        {
            firstObj = false;
            ScanPlaneController.Instance.Active();
        }
    }

    private void OnDestroy()
    {
        // The handlers are removed from the static EasyTouch and ScanPlaneController events so
        // they are not called on a destroyed controller.
        EasyTouch.On_SimpleTap -= OnSimpleTap;
        EasyTouch.On_DoubleTap -= OnDoubleTap;

        ScanPlaneController.Instance.OnTap -= InstantiateModel;
        ScanPlaneController.Instance.OnPlaneStateChanged -= PlaneIsReady;
        ScanPlaneController.Instance.OnLostPlane -= OnLostPlane;
        ScanPlaneController.Instance.OnPlaneRecover -= OnPlaneRecover;

        OnSelectModelChanged -= onSelectModelChanged;
    }


    private void onSelectModelChanged(GameObject obj)
    {
        // A null selection (after placement or when a download starts) changes no UI.
        if (obj == null)
            return;
        ScanPlaneController.Instance.VisiableARGenerObj(true);
        myUICtrl.HideModelList();
    }

    /// <summary>
    /// 当当前控制的物体发生改变
    /// </summary>
    /// <param name="name"></param>
    private void OnCurrentPlayerChanged(string mId)
    {
        // mId here is the placed instance's name, which is its model id.
        ARModelInfo_server mi = myModels.TryGet(mId);
        myUICtrl.OnCurrentPlayerChanged(mi.isCollected);
    }

    //===============================================================================================================
    private void GetModelTypes()
    {
        string typeJson = string.Empty;

        // ToEldeTix chooses between SDK-provided category JSON and the String_ModelType text set
        // in the inspector.
        if (GameManager.Instance.ToEldeTix)
        {
            typeJson = SDKManager.Instance.GetModelType();
        }
        else {
            typeJson = String_ModelType;

        }

        // LitJson maps the JSON to a ModelType array. A null or empty result shows an error dialog
        // and leaves the type panel unset.
        ModelType[] types = JsonMapper.ToObject<ModelType[]>(typeJson);
        if (types == null || types.Length == 0)
        {
            ExceptionLog.Instance.ShowDialogPanel(true, "类型数据错误!");
            return;
        }

        myUICtrl.SetModelTypePanel(types);

    }

    /// <summary>
    /// 模型类型被点击了
    /// </summary>
    /// <param name="?"></param>
    public void OnModelTypeClick(string mcId)
    {
        // Clearing the flag makes the list answered by the SDK fill the normal icon panel instead
        // of the favourites panel.
        isCollectPanel = false;
        SDKManager.Instance.GetModelInfo(mcId);
    }

    /// <summary>
    /// 收藏按钮被点击了
    /// </summary>
    public void OnCollectListClick()
    {
        TestUI.Log("点击了收藏列表");
        // A second click while the favourites panel is showing sends no new request.
        if (isCollectPanel)
            return;
        isCollectPanel = true;
        SDKManager.Instance.GetCollectModelList();
    }

    /// <summary>
    /// 收藏 或者取消收藏
    /// </summary>
    public void OnCollectClick(bool isCollect)
    {
        if (CurrentPlayer == null)
        {
            myUICtrl.ShowTips("请选择模型");
            return;
        }

        ARModelInfo_server mi = myModels.TryGet(CurrentPlayer.name);

        // The request is sent only when the wanted state differs from the cached one; the SDK call
        // toggles, and its answer arrives through ModelCollectResult.
        if (mi == null || mi.isCollected == isCollect)
            return;

        SDKManager.Instance.DoModelCollectorCancel(mi.mId);
    }



    public void ModelCollectResult(string mId, bool result)
    {
        ARModelInfo_server mi = myModels.TryGet(mId);
        if (mi == null)
        {
            TestUI.Log("不存在ID为" + mId + "的模型");
            return;
        }
        // A true result flips the flag and a false result keeps it, e.g. isCollected true with
        // result true becomes false.
        mi.isCollected = result ? !mi.isCollected : mi.isCollected;

        // CurrentPlayer is null while nothing is placed or after the current model was deleted.
        if (CurrentPlayer != null && CurrentPlayer.name == mi.mId)
        {
            myUICtrl.OnCurrentPlayerChanged(mi.isCollected);

        }

        // While the favourites panel is shown, currentGroups is kept in step: a newly collected
        // model is added once, an uncollected one is removed, then the panel is redrawn. If the
        // model is already listed, the early return skips the redraw.
        if (isCollectPanel)
        {
            if (mi.isCollected)
            {
                for (int i = 0; i < currentGroups.Count; i++)
                {
                    if (currentGroups[i].mId == mi.mId)
                        return;
                }

                currentGroups.Add(mi);
                TestUI.Log("添加了" + mi.mId);
            }
            else
            {
                for (int i = 0; i < currentGroups.Count; i++)
                {
                    if (currentGroups[i].mId == mi.mId)
                    {
                        currentGroups.Remove(currentGroups[i]);
                        TestUI.Log("移除了" + mi.mId);
                    }
                }
            }

            TestUI.Log("当前:" + currentGroups.Count + "个对象");
            myUICtrl.SetModelIconPanel(isCollectPanel, currentGroups.ToArray());
        }

    }

    /// <summary>
    /// 发送模型数据
    /// </summary>
    /// <param name="s"></param>
    private List<ARModelInfo_server> currentGroups;
    private bool isCollectPanel;
    public void SendModelsInfo(string s)
    {
        // LitJson parses the SDK's model list. An empty or null list clears currentGroups and
        // shows an empty panel.
        ARModelInfo_server[] models = JsonMapper.ToObject<ARModelInfo_server[]>(s);
        if (models == null || models.Length == 0)//没有物品
        {
            models = new ARModelInfo_server[0];
            currentGroups = new List<ARModelInfo_server>();
            myUICtrl.SetModelIconPanel(isCollectPanel, models);
            return;
        }

        for (int i = 0; i < models.Length; i++)
        {
            // A model already cached keeps its own flags, so a download or favourite change made
            // earlier is not overwritten by this list, and the panels show the cached entry.
            if (!myModels.ContainsKey(models[i].mId))
            {
                // A model counts as downloaded when its local path is non-empty, and as collected
                // only when collect is exactly "true".
                models[i].isDownLoad = models[i].mPath != string.Empty;
                models[i].isCollected = models[i].collect == "true";
                myModels.Add(models[i].mId, models[i]);
            }
            // Swapping in the cached object makes the panel, currentGroups and myModels share one
            // instance, so later flag changes show everywhere.
            models[i] = myModels[models[i].mId];
        }
        // currentGroups is a copy of the list just shown; ModelCollectResult edits it while the
        // favourites panel is open.
        currentGroups = new List<ARModelInfo_server>(models);

        myUICtrl.SetModelIconPanel(isCollectPanel, models);
    }

    /// <summary>
    /// 模型被选中
    /// </summary>
    /// <param name="ClickIndex"></param>
    public void OnModelIconClick(string mId)
    {
        TestUI.Log("点击了:" + mId);
        if (!myModels.ContainsKey(mId))
        {
            ExceptionLog.Instance.ShowDialogPanel(true, "模型不存在!ID为:" + mId);
            return;
        }

        // firstObj stays true until the first placement, so each click before then hides teaching
        // panel B and activates scanning again.
        if (firstObj)
        {
            myUICtrl.HideTeachB();
            ScanPlaneController.Instance.Active();
        }

        ARModelInfo_server mi = myModels[mId];

        // Remembers the last clicked model. DownLoadComplete selects only this one, and
        // InstantiateModel uses it to find the click sound.
        tempModelId = mi.mId;

        if (!mi.isDownLoad)//没有下载
        {
            // Clearing the selection during a download stops a plane tap from placing an earlier
            // prefab.
            CurrentSelectModel = null;
            SDKManager.Instance.DownLoadModel(mi.mId, mi.mPName, mi.mVersion, mi.dUrl, mi.mName, mi.sUrl);
            myUICtrl.StartDownload(mi.mId);
            return;
        }

        SelectModel(mi);
    }

    private string tempModelId;
    public void DownLoadComplete(string mId, string mPath)
    {
        if (!myModels.ContainsKey(mId))
        {
            ExceptionLog.Instance.ShowDialogPanel(true, "模型不存在!ID为:" + mId);
            return;
        }

        // The SDK reports a failed download by sending the text "false" in place of a path.
        if (mPath.Equals("false"))
        {
            myUICtrl.DownloadFailed(mId);
            return;
        }

        myModels[mId].mPath = mPath;
        myModels[mId].isDownLoad = true;
        myUICtrl.IsDownloaded(mId);

        // If another icon was clicked during the download, the model is only marked as downloaded
        // and is not selected.
        if (tempModelId != mId) return;

        SelectModel(myModels[mId]);
    }

    private void SelectModel(ARModelInfo_server mi)
    {
        // A cached prefab is reused at once; otherwise the bundle is loaded by a coroutine started
        // by name.
        if (myPrefabs.ContainsKey(mi.mId))
        {
            TestUI.Log("赋值了CurrentSelectModel=" + myPrefabs[mi.mId].name);
            CurrentSelectModel = myPrefabs[mi.mId];
        }
        else
            StartCoroutine("LoadFileAsync", mi);
    }

    IEnumerator LoadFileAsync(ARModelInfo_server mi)
    {
        // SDK builds use mPath + mPName + ".lk". Other builds use
        // persistentDataPath/mPName/mPName.lk, e.g. mPName "cat" gives ".../cat/cat.lk".
        string url = mi.mPath + mi.mPName + ".lk";
        if (!GameManager.Instance.ToEldeTix)
            url = Application.persistentDataPath + "/" + mi.mPName + "/" + mi.mPName + ".lk";
        AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(url);
        yield return request;
        AssetBundle ab = request.assetBundle;
        // Two quick clicks start two loads of the same bundle: the engine gives the second no
        // bundle while the first is loaded, and the prefab of the first load is the one kept.
        if (ab == null || myPrefabs.ContainsKey(mi.mId))
        {
            if (ab != null) ab.Unload(true);
            yield break;
        }
        // The bundle's main asset is the prefab. Naming it with mId lets placed clones be traced
        // back to their model.
        GameObject obj = ab.mainAsset as GameObject;
        obj.name = mi.mId;
        myPrefabs.Add(mi.mId, obj);
        CurrentSelectModel = obj;
        TestUI.Log("赋值了CurrentSelectModel=" + obj.name);

        // Unload(false) frees the bundle but keeps the loaded prefab alive in myPrefabs.
        ab.Unload(false);
    }

    #region --- plane operation ---
    public void PlaneIsReady(bool isReady)
    {
        // The operation tips show only when the plane is ready and a model is already chosen.
        if (isReady && CurrentSelectModel != null)
        {
            tipsPanel.OnEnter();
        }
    }
    /// <summary>
    /// 实例化该物体（指ARObject）
    /// </summary>
    /// <param name="hit">命中</param>
    /// <returns>是否实例化成功</returns>
    private bool InstantiateModel(GoogleARCore.TrackableHit hit)
    {
        // With no selected prefab the tap places nothing and returns false.
        if (CurrentSelectModel == null) return false;
        tipsPanel.OnExit();
        // 实例化GameObject（GameObjectAsset）并做位置、旋转初始化

        GameObject wrapper = Instantiate(CurrentSelectModel, hit.Pose.position, hit.Pose.rotation);
        wrapper.transform.Rotate(0, 180f, 0, Space.Self);

        // Parenting to an ARCore anchor keeps the model fixed to the tracked surface as tracking
        // updates.
        GoogleARCore.Anchor anchor = hit.Trackable.CreateAnchor(hit.Pose);
        wrapper.transform.parent = anchor.transform;

        // RaycastPlayer only returns objects with this tag, so taps can select or delete only
        // placed models.
        wrapper.tag = "Player";//设置tag为player，用于触控
                               //激活实例化的GameObject
        wrapper.SetActive(true);

        SceneModels.Add(wrapper);

        // Instantiate appends "(Clone)" to the name, so the prefab name (the mId) is restored for
        // myModels lookups.
        wrapper.name = CurrentSelectModel.name;
        CurrentPlayer = wrapper.AddComponent<PlayerController>();//自动切换玩家
        SDKManager.Instance.SetCM(CurrentPlayer.name);
        // Each tap places one model; placing another needs a new icon selection.
        CurrentSelectModel = null;//清空当前使用物体

        //播放实例化音频

        string soundPath = myModels[tempModelId].mPath + "click.wav";
        if (!GameManager.Instance.ToEldeTix)
            soundPath = Application.persistentDataPath + "/" + myModels[tempModelId].mPName + "/click.wav";
        Debug.Log(soundPath);
        AudioClipManager.PlaySound(soundPath, false, PlaySound);


        TestUI.Log("UnityLog:实例化了模型:" + wrapper.name);

        // The teaching panel is shown once, after the first placement.
        if (firstObj)
        {
            myUICtrl.ShowTeachPanel();
            firstObj = false;
        }
        //生成的GameObject类型
        return true;
    }

    private void PlaySound(bool isloop, AudioClip ac)
    {
        // The clip goes to whichever player is current when it finishes loading, and is dropped
        // when there is none.
        if (CurrentPlayer != null)
            CurrentPlayer.PlaySound(isloop, ac);
    }

    //当前平面打失
    private void OnLostPlane()
    {
        // While the plane is lost, all placed models are hidden; OnPlaneRecover shows them again,
        // and PlayerController.OnEnable resumes their sound.
        for (int i = 0; i < SceneModels.Count; i++)
        {
            SceneModels[i].gameObject.SetActive(false);
        }
    }
    //平面恢复
    private void OnPlaneRecover()
    {
        // The plane marker object is hidden only when at least one model has been placed.
        if (SceneModels.Count != 0)
            ScanPlaneController.Instance.VisiableARGenerObj(false);

        for (int i = 0; i < SceneModels.Count; i++)
        {
            SceneModels[i].gameObject.SetActive(true);
        }
    }

    //当检测后删除物体
    public void DeleteModel(GameObject obj)
    {
        ExceptionLog.Instance.ShowDialogPanel(false, "确定删除这个模型?", () =>
        {
            // Deletion waits for the confirm dialog; the Contains check skips a model already
            // removed, for example by DeleteAllModels, before confirming.
            if (SceneModels.Contains(obj))
            {
                obj.GetComponent<PlayerController>().DestroyMyself();
                SceneModels.Remove(obj);
            }
        });

    }

    //当陷入隔离模式后，点击清除按钮
    public void DeleteAllModels()
    {
        // Each model is destroyed through its PlayerController so it unhooks its gesture handlers,
        // then the list is emptied.
        for (int i = 0; i < SceneModels.Count; i++)
        {
            SceneModels[i].GetComponent<PlayerController>().DestroyMyself();
        }
        SceneModels.Clear();
    }

    #endregion

    #region Operation
    public void ChangePlayerModel(GameObject obj)
    {
        CurrentPlayer = obj.GetComponent<PlayerController>();
    }

    private void OnMoveEnd()
    {
        // A zero vector makes the player go back to its idle animation.
        if (CurrentPlayer != null)
            CurrentPlayer.Movement(new Vector2(0, 0));
    }

    private void OnMove(Vector2 input)
    {
        if (CurrentPlayer != null)
            CurrentPlayer.Movement(input);
    }

    public void OnDoubleTap(Gesture g)
    {
        // A double tap on a placed model asks to delete it; a single tap makes it the current
        // player.
        GameObject obj = RaycastPlayer(g.position);
        if (obj != null)
        {
            DeleteModel(obj);
        }
    }

    public void OnSimpleTap(Gesture g)
    {
        GameObject obj = RaycastPlayer(g.position);
        if (obj != null)//射中了模型
        {
            CurrentPlayer = obj.GetComponent<PlayerController>();
        }
    }

    private GameObject RaycastPlayer(Vector2 input)
    {
        //检测和移动对象
        Ray ray = Camera.main.ScreenPointToRay(input);
        RaycastHit hit;
        // Only the first collider hit is checked; anything not tagged "Player" gives null.
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.collider.tag == "Player")
            {
                return hit.collider.gameObject;
            }
        }
        return null;
    }

    #endregion

    [SerializeField]
    string String_ModelType;
    public string String_ModelInfo;

    /// <summary>
    /// True while the teaching flow awaits the first placement; cleared in InstantiateModel.
    /// </summary>
    bool firstObj;//第一次实例化物体

}
