using GoogleARCore;
using UnityEngine;
using System;

public partial class GameCtrl_Basketball : MonoBehaviour
{

    /// <summary>
    /// 投篮架
    /// </summary>
    [SerializeField]
    private GameObject BasketballStands;
    /// <summary>
    /// 篮球
    /// </summary>
    [SerializeField]
    private Basketball _ball;
    /// <summary>
    /// 篮球在相机前的初始位置
    /// </summary>
    [SerializeField]
    private Vector3 ballOriginPos;
    [SerializeField]
    private float ballLifeTime = 4f;

    private bool isStart = false;

    /// <summary>
    /// 成绩
    /// </summary>
    private int _score;
    public int Score
    {
        get { return _score; }
        private set
        {
            if (_score == value)
            {
                return;
            }
            _score = value;
            if (OnScoreChanged != null)
            {
                OnScoreChanged(_score);
            }
        }
    }
    public Action<int> OnScoreChanged;

    /// <summary>
    /// 按住的时间
    /// </summary>
    private float holdTime;



    // Use this for initialization
    void Start()
    {
        // Starts the game when a plane is recovered; the isStart guard lets it place the stand only once.
        ScanPlaneController.Instance.OnPlaneRecover += GameStart;
        ScanPlaneController.Instance.Active();
        SDKManager.Instance.HideLoading();
    }

    public void GameStart()
    {
        TestUI.Log("开始了");
        if (isStart)
        {
            return;
        }
        TrackableHit hitResult;
        if (Frame.Raycast(Screen.width / 2, Screen.height / 2, TrackableHitFlags.PlaneWithinInfinity, out hitResult))
        {
            // Set only on a hit, so a miss lets the next recovered plane try again.
            isStart = true;
            TestUI.Log("显示了各种对象");
            //篮球架
            Vector3 pos = Camera.main.transform.forward;
            pos.y = 0;
            // 3 m ahead along the flattened view direction. Forward (0, -0.5, 0.87) becomes (0, 0,
            // 3) before the camera offset.
            pos = pos.normalized * 3f;
            pos += Camera.main.transform.position;
            // The stand's height is taken from the hit plane, not from the camera.
            pos.y = hitResult.Pose.position.y;
            BasketballStands.transform.position = pos;
            TestUI.Log("距离为:"+Vector3.Distance(BasketballStands.transform.position,Camera.main.transform.position));
            Vector3 dir = Camera.main.transform.position - BasketballStands.transform.position;
            dir.y = 0;
            // The stand turns to face the camera, level.
            BasketballStands.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
            BasketballStands.gameObject.SetActive(true);
            _ball.gameObject.SetActive(true);
            RestBall();
        }
    }

    private void RestBall()
    {
        _ball.Initialize(ballOriginPos);
    }

    private void ShootBall(float power)
    {
        TestUI.Log("发射了力度为:"+power);
        // Hold time in seconds is capped at 6, so force is at most 1200; a 1.5 s hold gives 300.
        power = Mathf.Clamp(power, 0f, 6f);
        _ball.Shoot(power * 200, Frame.Pose.forward);
        // Each release queues its own reset ballLifeTime seconds later.
        Invoke("RestBall", ballLifeTime);
    }

    /// <summary>
    /// 进球得分
    /// </summary>
    public void ScoreUP()
    {
        Score++;
        TestUI.Log("得分:"+Score);
    }

    // Update is called once per frame
    void Update()
    {
        if(!isStart)
        {
            return;
        }

        //0.在屏幕上点击和滑动投篮
        if (Input.GetButton("Fire1"))
        {
            //喷射时间加上帧时间
            holdTime += Time.deltaTime;
        }

        //1.检测到松开时投篮
        if (Input.GetButtonUp("Fire1"))
        {
            ShootBall(holdTime);
            holdTime = 0;
        }
    }
}
