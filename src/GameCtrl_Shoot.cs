using BraleVel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameCtrl_Shoot : MonoBehaviour
{
    bool m_IsQuitting;

    public GameConfig Config;
    GameObject monsterPrefab;

    [SerializeField]
    UICtrl_Cube uiCtrl;
    public string TestPath;

    public string FilePath { get; private set; }
    bool isRunning;
    int residueTime;
    int myScore;
    public int Score
    {
        get { return myScore; }
        set
        {
            if (myScore == value)
            {
                return;
            }
            myScore = value;
            uiCtrl.OnScoreChanged(myScore);
            if (myScore >= Config.FinishTimes)
            {
                GameSuccess();
            }
        }
    }

    Coroutine _addMonster;
    Coroutine _time;

    Dictionary<string, Monster> dic_MyMonsters;
    public float TipsDurationTime = 3;
    public float GenerateDistance = 2;
    public float GenerateRange = 1;

    private void Awake()
    {
    }

    private void Start()
    {
        dic_MyMonsters = new Dictionary<string, Monster>();
        FilePath = SDKManager.Instance.GetFilePath();
        if (!GameManager.Instance.ToEldeTix)
        {
            FilePath = Application.persistentDataPath + "/bat/";
        }
#if UNITY_EDITOR
        FilePath = TestPath;
#endif
        TestUI.Log("配置文件地址是:" + FilePath);
        if (!FileTools.CheckFile(FilePath, "config.txt"))
        {
            ExceptionLog.Instance.Log("配置文件不存在!");
            Invoke("ExitGame", 3);
            return;
        }
        string cfg_JsonData = FileTools.LoadFile(FilePath, "config.txt");
        DTO_GameConfig config = JsonUtility.FromJson<DTO_GameConfig>(cfg_JsonData);
        if (config == null)
        {
            ExceptionLog.Instance.Log("游戏配置解析出错!");
            Invoke("ExitGame", 3);
            return;
        }
        Config = new GameConfig(config, FilePath);
        uiCtrl.SetGameOverEvent(GameStart, ExitGame);
        StartCoroutine(LoadFileAsync(FilePath + Config.Operation.ModelName));
    }

    public void GameStart()
    {
        if (monsterPrefab == null || Config == null)
        {
            ExceptionLog.Instance.Log("游戏配置解析出错!");
            Invoke("ExitGame", 3);
            return;
        }
        InitGame();
        uiCtrl.Tip(Config.TipText, TipsDurationTime, true);
        isRunning = true;
        _time = StartCoroutine("SubtractTime");
        _addMonster = StartCoroutine(ResetMonster(Config.Interval));
    }

    IEnumerator ResetMonster(float waitTime)
    {

        while (isRunning)
        {
            UnActiveAllMonster();
            TestUI.Log("刷新了幽灵" + Time.time + dic_MyMonsters.Count);
            if (dic_MyMonsters.Count == 0)
            {
                for (int i = 0; i < Config.Count; i++)
                {
                    GameObject go = GameObject.Instantiate(monsterPrefab);
                    go.name = i.ToString();
                    Monster ctrl = go.AddComponent<Monster>();
                    ctrl.Active(Config.Operation, GetRandomPos());
                    dic_MyMonsters.Add(ctrl.name, ctrl);
                }
            }
            else
            {
                foreach (var item in dic_MyMonsters)
                {
                    item.Value.Active(Config.Operation, GetRandomPos());
                }
            }
            yield return new WaitForSeconds(waitTime);
        }
    }

    void UnActiveAllMonster()
    {
        foreach (var item in dic_MyMonsters)
        {
            item.Value.UnActive();
        }
    }
    Vector3 GetRandomPos()
    {
        return Camera.main.transform.forward * GenerateDistance + new Vector3(UnityEngine.Random.Range(-GenerateRange, GenerateRange),
            UnityEngine.Random.Range(-GenerateRange, GenerateRange),
            UnityEngine.Random.Range(-GenerateRange, GenerateRange));
    }
    IEnumerator SubtractTime()
    {
        while (isRunning)
        {
            residueTime--;
            uiCtrl.SetTime(residueTime);
            if (residueTime == 0)
            {
                GameOver();
            }
            yield return new WaitForSeconds(1f);
        }
    }

    public void InitGame()
    {
        OnGameStop();
        residueTime = Config.PlayTime;
        Score = 0;
        uiCtrl.InitUI(residueTime);
    }

    void OnGameStop()
    {

        if (_time != null)
            StopCoroutine(_time);
        if (_addMonster != null)
            StopCoroutine(_addMonster);
        isRunning = false;
        UnActiveAllMonster();
    }

    void GameSuccess()
    {
        OnGameStop();
        bool isSuccess = UnityEngine.Random.Range(0, 100) < Config.SuccessProbability;
        uiCtrl.OnGameOver(isSuccess ? Config.SuccessText : Config.FailText);
        AudioPlayer.Instance.PlayOneShot(isSuccess ? SoundType.GameSuccess : SoundType.GameFail);
    }

    void GameOver()
    {
        OnGameStop();
        uiCtrl.OnGameOver(Config.TimeoutText);
    }

    public void ExitGame()
    {
        AudioPlayer.Instance.StopBGM();
        SDKManager.Instance.ReturnToMain();
    }

    private void Update()
    {
        if (!isRunning)
        {
            return;
        }
        if (Input.GetButtonDown("Fire1"))
        {
            OnTap();
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            Score = 21;
        }
    }

    /// <summary>
    /// 点击
    /// </summary>
    private void OnTap()
    {
        AudioPlayer.Instance.PlayOneShot(SoundType.OnTap);
        Ray touchRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(touchRay, out hit))
        {
            TestUI.Log("点中了");
            Monster current = hit.collider.GetComponent<Monster>();
            if (current == null)
                return;
            if (!current.isAlive)
                return;
            bool isDie;
            current.Hit(5, out isDie);
            if (isDie)
            {
                Score += 1;
            }
        }
    }


    private IEnumerator LoadFileAsync(string path)
    {
        AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(path);

        yield return request;

        AssetBundle ab = request.assetBundle;
        // A missing or broken model file leaves monsterPrefab null, and GameStart shows the error.
        if (ab == null)
        {
            GameStart();
            yield break;
        }
        monsterPrefab = GameObject.Instantiate(ab.mainAsset as GameObject);

        monsterPrefab.name = ab.mainAsset.name;
        monsterPrefab.SetActive(false);
        TestUI.Log("赋值了monsterPrefab=" + monsterPrefab.name);
        ab.Unload(false);
        // 资源加载完毕之后的操作
        GameStart();
    }
}
/// <summary>
/// 幽灵类
/// </summary>
public class Monster : BaseUserModelController
{
    //当前生命
    int life;
    //配置文件
    public OperationConfig OC { get; set; }
    //是否存活
    public bool isAlive { get; private set; }
    /// <summary>
    /// 激活
    /// </summary>
    public void Active(OperationConfig oc, Vector3 point)
    {
        // A removal still pending from an earlier death would hide the ghost again.
        CancelInvoke("UnActive");
        OC = oc;
        life = oc.Life;
        transform.position = point;
        transform.localScale = oc.SizeScale;
        myDir = new Vector3(UnityEngine.Random.Range(-OC.AxisDelta.x, OC.AxisDelta.x), 0, UnityEngine.Random.Range(-OC.AxisDelta.z, OC.AxisDelta.z));
        transform.rotation = Quaternion.LookRotation(myDir);
        gameObject.SetActive(true);
        isAlive = true;
    }
    /// <summary>
    /// 非激活
    /// </summary>
    public void UnActive()
    {
        isAlive = false;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (isAlive)
            transform.Translate(Vector3.forward * OC.Speed * Time.deltaTime, Space.Self);
    }
    /// <summary>
    /// 击中
    /// </summary>
    /// <param name="power">力度</param>
    /// <returns>是否击中(闪避)</returns>
    public bool Hit(int power, out bool die)
    {
        bool success = UnityEngine.Random.Range(0, 100) > OC.Dodge;
        TestUI.Log(success ? "未闪避!" : "闪避了!");

        if (success)
        {
            die = OnHit(power);
        }
        else
        {
            die = false;
        }
        return success;//判断是否闪避
    }

    bool OnHit(int power)
    {
        life = life - power;
        if (life <= 0)
        {
            Die();
            isAlive = false;
            Invoke("UnActive", 1.0f);//延迟1s回收该幽灵
            return true;
        }
        return false;
    }
}
/// <summary>
/// 操作配置
/// </summary>
public partial class OperationConfig
{
    /// <summary>
    /// 模型名
    /// </summary>
    public string ModelName;
    /// <summary>
    /// 死亡动作
    /// </summary>
    public string Death;
    /// <summary>
    /// 待机动作
    /// </summary>
    public string Standby;
    /// <summary>
    /// 移动动作
    /// </summary>
    public string Move;
    /// <summary>
    /// 成功动作
    /// </summary>
    public string Success;
    /// <summary>
    /// 失败动作
    /// </summary>
    public string Fail;
    /// <summary>
    /// 生命
    /// </summary>
    public int Life;
    /// <summary>
    /// 速度
    /// </summary>
    public float Speed;
    /// <summary>
    /// 闪避
    /// </summary>
    public int Dodge;
    /// <summary>
    /// 移动范围
    /// </summary>
    public Vector3 AxisDelta;
    /// <summary>
    /// 缩放
    /// </summary>
    public Vector3 SizeScale;

    public OperationConfig(DTO_OperationConfig dto)
    {
        ModelName = dto.ModelName;
        Death = dto.Death;
        Standby = dto.Standby;
        Move = dto.Move;
        Success = dto.Success;
        Fail = dto.Fail;
        Life = UnityHelper.ToInt32(dto.Life);
        Speed = UnityHelper.ToFloat(dto.Speed);
        Dodge = UnityHelper.ToInt32(dto.Dodge);
        AxisDelta = new Vector3(UnityHelper.ToFloat(dto.DeltaX), UnityHelper.ToFloat(dto.DeltaY), UnityHelper.ToFloat(dto.DeltaZ));
        SizeScale = new Vector3(UnityHelper.ToFloat(dto.ScaleX), UnityHelper.ToFloat(dto.ScaleY), UnityHelper.ToFloat(dto.ScaleZ));
    }

    public OperationConfig()
    {
    }

}
