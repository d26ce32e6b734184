/*
 * Controls one placed AR model. Active hooks pinch and twist gestures and UnActive unhooks them,
 * so only the model made current reacts. The Animator integer "animation" drives its state: 0
 * idle, 2 moving, 5 sleeping. An idle timer in Update switches to sleep after 20 seconds. The
 * AudioSource and QuickDrag components are added lazily, the first time they are read.
 */
using System;
using HedgehogTeam.EasyTouch;
using GoogleARCore;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    private Animator anima;
    #region 属性
    [HideInInspector]
    public AudioSource MyAudioPlayer
    {
        get
        {
            if (myAS == null)
            {
                myAS = gameObject.AddComponent<AudioSource>();
                myAS.playOnAwake = false;
            }
            return myAS;
        }
    }
    public float MoveSpeed = 0.5f;
    public float MiniScale = 0.5f;
    public float MaxScale = 3f;
    public float ScaleSpeed = 1f;

    private bool canDragMove = true;//能否拖拽移动
    private bool isIdle = true;//是否处于待机状态

    public bool IsCute = true;

    bool hasSound = false;

    #endregion

    #region 私有属性

    public bool CanDragMove
    {
        get { return canDragMove; }
        set
        {
            // Turning dragging off also disables the QuickDrag component.
            if (canDragMove != value)
            {
                canDragMove = value;
                if (!canDragMove)
                    QD.enabled = false;
            }
        }
    }

    QuickDrag qd;
    QuickDrag QD
    {
        // Adds QuickDrag on first read, with dragging limited to the X and Z axes.
        get
        {
            if (qd == null)
            {
                qd = gameObject.AddComponent<QuickDrag>();
                qd.axesAction = QuickBase.AffectedAxesAction.XZ;
            }

            return qd;
        }
    }

    /// <summary>
    /// 通过缩放获得的值
    /// </summary>
    float scaleF;

    /// <summary>
    /// 发呆时间
    /// </summary>
    float idelTime;

    /// <summary>
    /// 是否处于激活状态
    /// </summary>
    bool isActive;

    AudioSource myAS;
    #endregion

    #region 原方法

    void Awake()
    {
        anima = GetComponent<Animator>();

        // Reading QD here adds the drag component as soon as the model is created.
        QD.IsActive = true;

        scaleF = 1f;
    }

    #endregion

    #region 公共方法

    /// <summary>
    /// 激活该物体可移动状态
    /// </summary>
    public void Active()
    {
        //刷新当前待机时间
        isIdle = false;

        // TwistEnd is routed to OnPinchEnd as well, so ending either gesture clears QD.OnPinch.
        EasyTouch.On_Pinch += OnPinch;
        EasyTouch.On_PinchEnd += OnPinchEnd;
        EasyTouch.On_Twist += OnTwist;
        EasyTouch.On_TwistEnd += OnPinchEnd;

        isActive = true;

        if (QD != null)
            QD.IsActive = true;

        // When IsCute is set, activation starts the idle animation and resets the idle timer.
        if (IsCute)
            Idel();
    }

    private void OnEnable()
    {
        // Resumes sound after the object is re-enabled, e.g. after OnLostPlane, but only for a
        // model that has played a clip and is still active.
        if (hasSound && isActive)//重新开启模型的同时，正确播放音乐
            MyAudioPlayer.Play();
    }

    private void OnDestroy()
    {
        UnActive();
    }

    public void UnActive()
    {
        if (QD != null)
        {
            QD.IsActive = false;
        }

        EasyTouch.On_Pinch -= OnPinch;
        EasyTouch.On_PinchEnd -= OnPinchEnd;
        EasyTouch.On_Twist -= OnTwist;
        EasyTouch.On_TwistEnd -= OnPinchEnd;

        if (hasSound)
            StopSound();

        isActive = false;
    }

    public void DestroyMyself()
    {
        UnActive();
        Destroy(gameObject);
    }

    void Update()
    {
        if (isIdle)
        {
            idelTime += Time.deltaTime;
            // Sleep clears isIdle, so it fires once and the timer stays stopped until Idel or
            // Movement sets it again.
            if (idelTime >= 20f)
            {
                Sleep();
            }
        }

    }

    /// <summary>
    /// 停止缩放
    /// </summary>
    public void OnPinchEnd(Gesture g)
    {
        if (QD != null)
        {
            QD.OnPinch = false;
        }

    }

    /// <summary>
    /// 缩放角色
    /// </summary>
    /// <param name="g"></param>
    public void OnPinch(Gesture g)
    {
        if (!isActive) return;

        if (QD != null)
        {
            QD.OnPinch = true;
        }

        // The scale comes from the current x scale. Example: 1.0 plus deltaPinch 50 / 100 *
        // ScaleSpeed 1 gives 1.5, kept between MiniScale 0.5 and MaxScale 3.
        scaleF = transform.localScale.x;

        scaleF += ((g.deltaPinch / 100) * ScaleSpeed);
        scaleF = Mathf.Clamp(scaleF, MiniScale, MaxScale);
        transform.localScale = new Vector3(scaleF, scaleF, scaleF);
    }

    /// <summary>
    /// 顺时针旋转
    /// </summary>
    /// <param name="g"></param>
    public void OnTwist(Gesture g)
    {
        if (!isActive) return;

        // The twist angle is subtracted from the yaw only; pitch and roll are kept.
        transform.rotation = Quaternion.Euler(
            transform.rotation.eulerAngles.x,
            transform.rotation.eulerAngles.y - g.twistAngle,
            transform.rotation.eulerAngles.z);
    }

    public void Idel()
    {
        try
        {
            anima.SetInteger("animation", 0);
            isIdle = true;
            idelTime = 0;
        }
        catch (Exception)
        {
            throw;
        }
    }

    public void Sleep()
    {
        anima.SetInteger("animation", 5);
        isIdle = false;
        idelTime = 0;
    }

    public void Movement(Vector2 input)
    {
        if (input.x == 0 && input.y == 0)
        {
            Idel();
            return;
        }

        // The stick direction is combined with the camera's horizontal heading from Frame.Pose, so
        // pushing the stick moves the model relative to the view.
        transform.rotation = Quaternion.LookRotation(new Vector3(input.x, 0, input.y), Vector3.up)
            * Quaternion.LookRotation(new Vector3(Frame.Pose.forward.x, 0, Frame.Pose.forward.z), Vector3.up);
        anima.SetInteger("animation", 2);
        // Speed is multiplied by scaleF, so a model pinched larger walks faster; scaleF is 1 until
        // the first pinch.
        transform.position += transform.forward * MoveSpeed * scaleF * Time.deltaTime;
    }

    #endregion

    public void PlaySound(bool isLoop, AudioClip ac)
    {
        // hasSound lets UnActive stop the clip and OnEnable restart it.
        hasSound = true;
        MyAudioPlayer.loop = isLoop;
        MyAudioPlayer.clip = ac;
        MyAudioPlayer.Play();
    }

    public void StopSound()
    {
        MyAudioPlayer.Stop();
    }
}
