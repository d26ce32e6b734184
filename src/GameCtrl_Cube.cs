/*
 * Top-level controller of the AR stacking game, exposed as a static Instance from which
 * CubeRootController reads its tuning values. Start wires the UI's restart, exit and score
 * display, turns on plane scanning and waits for the plane-recovered event. GameStart then
 * raycasts from the screen centre to an ARCore plane, moves the ground and the block rig there,
 * turns the rig to face away from the camera and starts the round. Each touch off the UI drops a
 * block, UpScore lowers the stack every fourth block after the first, and GameOver shows the end
 * panel and resets the score.
 */
using UnityEngine;
using GoogleARCore;
using System;

/// <summary>
/// 堆积方块游戏
/// </summary>
public class GameCtrl_Cube : MonoBehaviour
{
    public static GameCtrl_Cube Instance;

    private int myScore;
    [SerializeField]
    private UICtrl_Cube uiCtrl;
    public Action<int> OnCountChanged;
    public int MyScore
    {
        get { return myScore; }
        // Equal values are skipped, so OnCountChanged fires only on real changes.
        set
        {
            if (myScore == value)
            {
                return;
            }
            myScore = value;
            if (OnCountChanged != null)
            {
                OnCountChanged(myScore);
            }
        }
    }

    [SerializeField]
    [Header("丢箱子的对象预制体")]
    private CubeRootController cubeRoot;
    [SerializeField]
    [Header("地面对象")]
    private GameObject ground;
    [Header("创建出炸弹的几率")]
    public int CreateBoomProbability = 20;
    [Header("移动的范围")]
    public float MoveRange = 0.5f;
    [Header("移动速度")]
    public float MoveSpeed = 2f;
    [Header("下落速度")]
    public float DropDownSpeed = 5f;



    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        //初始化UI
        uiCtrl.SetGameOverEvent(Restart, ExitGame);
        OnCountChanged += uiCtrl.OnScoreChanged;
        ScanPlaneController.Instance.Active();

        ScanPlaneController.Instance.OnPlaneRecover += GameStart;//回到相机视野中,扫面区域继续工作
    }

    public void UpScore()
    {
        MyScore++;
        // The stack lowers at scores 5, 9, 13 and so on, after every four more blocks past the
        // first.
        if (MyScore != 1 && MyScore % 4 == 1)//除了第一个 && 第五个是
        {
            cubeRoot.FloorDropDown();
        }
    }

    private void Restart()
    {
        cubeRoot.Restart();
    }

    /// <summary>
    /// 开始游戏的时候
    /// </summary>
    public void GameStart()
    {
        TrackableHit hit;
        // Only planes hit by a ray through the screen centre count, and these are treated as
        // infinite.
        if (Frame.Raycast(Screen.width / 2, Screen.height / 2, TrackableHitFlags.PlaneWithinInfinity ,out hit))
        {
            ground.transform.position = hit.Pose.position;
            // Because the hit position is added, the rig's scene position acts as an offset from
            // the plane point.
            cubeRoot.transform.position += hit.Pose.position;//根节点的位置
            //设置游戏根节点的方向
            Vector3 moveDir = cubeRoot.transform.position - Camera.main.transform.position;
            moveDir.y = 0;
            cubeRoot.transform.rotation = Quaternion.LookRotation(moveDir);
            cubeRoot.gameObject.SetActive(true);
            cubeRoot.GameStart();
            // Scanning stays on after a miss, so the next recovered plane starts the game.
            ScanPlaneController.Instance.UnActive();//失效
        }
    }

    /// <summary>
    /// 发射方块
    /// </summary>
    private bool OnTap(TrackableHit hit)
    {
        if (!cubeRoot.IsGamePause)
        {
            cubeRoot.OnDropDownClick();
            return true;
        }
        return false;
    }
    public void ExitGame()
    {
        SDKManager.Instance.ReturnToMain();
    }

    public void GameOver()
    {
        uiCtrl.OnGameOver("GAME OVER");
        // The score is reset after the panel is shown. At score 0, the next first block again
        // lands without a game-over check.
        MyScore = 0;
    }
    
    private void Update()
    {
        // Acts only on the frame in which a first touch begins.
        if (Input.touchCount < 1 || (Input.GetTouch(0).phase) != TouchPhase.Began)
        {
            return;
        }

        // A touch over the UI is ignored; every other touch drops a block.
        if (ClickIsOverUI.Instance.IsPointerOverUIObject(Input.mousePosition))
        {
        }
        else
        {

            cubeRoot.OnDropDownClick();
        }
       
    }
}
