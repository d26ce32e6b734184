/*
 * Runs the ARCore plane scan as a singleton: Awake turns plane finding off, Active turns on
 * horizontal finding and shows the searching UI and plane visualizers, and UnActive hides them all
 * again. While active, Update polls the detected planes each frame and raises the lost and
 * recovered events only when tracking changes. It also keeps a put-down hint pinned over the first
 * plane's centre. Each new first-finger tap that hits a plane's front side and misses the UI goes
 * to OnTap. Changes of PlaneIsRead also drive the searching UI through OnPlaneStateChanged.
 */
using System;
using System.Collections.Generic;
using GoogleARCore;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 扫描模型平面
/// </summary>
public class ScanPlaneController : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one held; before any Awake it is null.
    /// </summary>
    public static ScanPlaneController Instance;

    /// <summary>
    /// Gates Update: nothing is polled or handled before Active or after UnActive.
    /// </summary>
    private bool isActive;

    private Camera FirstPersonCamera;

    [SerializeField]
    [Header("扫描平面的操作提示面板")]
    private GameObject SearchingForPlaneUI;

    /// <summary>
    /// 放下模型的提示UI的展示标记
    /// </summary>
    private bool pdhUIIsShow = false;
    [Header("提示放下模型的UI")]
    public RectTransform PutDownHintUI;

    /// <summary>
    /// Empty world-space object marking where the hint sits; its position is projected to the
    /// screen each frame.
    /// </summary>
    private GameObject _putHintRoot;

    [SerializeField]
    [Header("识别平面的提示网格与点云")]
    private GameObject ArGenerators;

    private ARCoreSession aRCoreSession;


    private bool _planeIsRead=false;

    public bool PlaneIsRead
    {
        get { return _planeIsRead; }
        set
        {
            // Setting the same value again raises nothing, so listeners hear only real changes
            // between tracked and not tracked.
            if (_planeIsRead == value)
                return;
            _planeIsRead = value;
            if (OnPlaneStateChanged != null)
                OnPlaneStateChanged(_planeIsRead);
        }
    }

    /// <summary>
    /// Raised once when tracking of every plane is lost after a plane had been tracked.
    /// </summary>
    public System.Action OnLostPlane;
    /// <summary>
    /// Raised on the first tracked frame while the planes count as lost, including the very first
    /// detection.
    /// </summary>
    public System.Action OnPlaneRecover;
    public System.Action<bool> OnPlaneStateChanged;

    /// <summary>
    /// True while the hint follows its anchor; once it is cleared, UpdatePutUIPos stops moving the
    /// hint.
    /// </summary>
    private bool isShow = false;

    /// <summary>
    /// 返回值决定是否关闭ARGenerators
    /// </summary>
    public System.Func<TrackableHit, bool> OnTap;


    private void Awake()
    {
        Instance = this;
        isActive = false;
        // The ARCoreSession must sit on this same object and the camera on a child.
        aRCoreSession = GetComponent<ARCoreSession>();
        FirstPersonCamera = GetComponentInChildren<Camera>();
        // Plane finding stays off until Active, so nothing is detected before the scan starts.
        aRCoreSession.SessionConfig.PlaneFindingMode = DetectedPlaneFindingMode.Disabled;
        // Any change of PlaneIsRead now shows the searching UI when no plane is tracked and hides
        // it when one is.
        OnPlaneStateChanged += VisiableSearchingUI;
    }

    private void Start()
    {
    }

    /// <summary>
    /// Maps a scan-mode flag onto Active or UnActive.
    /// </summary>
    private void OnScanModelChanged(bool isScanPlane)
    {
        
        if (isScanPlane)
        {
            Active();
        }
        else
        {
            UnActive();
        }
    }

    public void Active()
    {
        TestUI.Log("扫平面激活了");
        if (SearchingForPlaneUI != null)
        {
            SearchingForPlaneUI.SetActive(true);
        }
        aRCoreSession.SessionConfig.PlaneFindingMode = DetectedPlaneFindingMode.Horizontal;
        isActive = true;
        // Clearing this makes the next tracked frame build a fresh hint anchor.
        pdhUIIsShow = false;
        VisiableARGenerObj(true);
    }

    public void UnActive()
    {
        isActive = false;
        pdhUIIsShow = false;
        if (SearchingForPlaneUI != null)
        {
            SearchingForPlaneUI.SetActive(false);

        }
        // The put-down hint and its anchor go too; Active makes new ones.
        if (PutDownHintUI != null)
        {
            isShow = false;
            PutDownHintUI.gameObject.SetActive(false);
            GameObject.Destroy(_putHintRoot);
        }
        VisiableARGenerObj(false);
    }

    /// <summary>
    /// Filled by Session.GetTrackables each frame and kept between frames.
    /// </summary>
    List<DetectedPlane> m_AllPlanes = new List<DetectedPlane>();
    /// <summary>
    /// Starts true, so the first tracked frame counts as a recovery.
    /// </summary>
    bool isLost = true;
    public void Update()
    {
        if (!isActive)
            return;

        _UpdateApplicationLifecycle();

        // Get updated set of DetectedPlanes.
        Session.GetTrackables<DetectedPlane>(m_AllPlanes, TrackableQueryFilter.All);

        PlaneIsRead = CheckPlane();
        if (!PlaneIsRead)
        {
            //如果平面读取失败了
            if (isLost)
                return;
            // Only the first untracked frame after tracking gets here, because later ones return
            // above. The visualizers, UI and OnLostPlane therefore fire once per loss.
            isLost = true;
            VisiableARGenerObj(true);
            if (SearchingForPlaneUI != null)
                SearchingForPlaneUI.SetActive(true);

            if (OnLostPlane != null)
            {
                TestUI.Log("丢失平面了");
                OnLostPlane();
            }
            return;
        }
        else
        {
            if (isLost)//如果丢失了
            {
                if (OnPlaneRecover != null)
                {
                    TestUI.Log("恢复平面了");
                    OnPlaneRecover();
                }
                isLost = false;
            }
        }

        // Reached only while a plane is tracked.
        if (SearchingForPlaneUI != null)
            SearchingForPlaneUI.SetActive(false);


        if (PutDownHintUI != null)
        {
            UpdatePutUIPos();
        }

        //touch detection
        if (Input.touchCount < 1 || Input.GetTouch(0).phase != TouchPhase.Began)
        {
            return;
        }

        // Only a touch that began this frame counts, so a held or dragged finger never taps twice.
        Touch touch = Input.GetTouch(0);
        TrackableHit hit;
        // PlaneWithinInfinity also accepts hits on a detected plane's infinite extension beyond
        // its polygon.
        if (Frame.Raycast(touch.position.x, touch.position.y, TrackableHitFlags.PlaneWithinInfinity, out hit))
        {
            //This relies on the first hit being the closest hit. So far, the PlaneWithinInfinity TrackableHitFlag seems to pass this test
            //Where the expected planes are horizontal.  We don't currently test with SessionConfig.PlanceFindingMode set to Disabled
            //nor with Vertical plane finding, nor with Enabled Plane Finding.  If using those, it may not be correct to take what's behind it!
            var trackable = hit.Trackable as DetectedPlane;
            if (trackable != null)
            {
                // A negative dot means the camera is below the plane and the tap reached it from
                // behind. For example, a camera at y 0 and a plane at y 1 with an upward normal
                // give dot -1, so the tap is dropped.
                var delta = FirstPersonCamera.transform.position - hit.Pose.position;
                var normal = hit.Pose.rotation * Vector3.up;
                float dot = Vector3.Dot(delta, normal);

                if (dot < 0)
                {
                    TestUI.Log("Hit at back of the current DetectedPlane");
                    return;
                }
            }

            // Taps landing on UI are left to the UI.
            if (ClickIsOverUI.Instance.IsPointerOverUIObject(Input.mousePosition))
                return;

            if (OnTap != null)
            {
                // A true result hides the hint, destroys its anchor and hides the visualizers.
                // pdhUIIsShow stays set, so no new hint appears until Active or UnActive clears
                // it.
                if (OnTap(hit))
                {
                    if (PutDownHintUI != null)
                    {
                        isShow = false;
                        PutDownHintUI.gameObject.SetActive(false);

                        GameObject.Destroy(_putHintRoot);
                    }

                    VisiableARGenerObj(false);
                }
            }
        }
    }

    private void UpdatePutUIPos()
    {
        if (!pdhUIIsShow)
        {
            // Runs once per activation: the anchor goes to the centre of the first plane in the
            // list, at a tenth of unit scale.
            _putHintRoot = new GameObject("PutDownHintUI");
            _putHintRoot.transform.localScale = Vector3.one * 0.1f;
            _putHintRoot.transform.position = m_AllPlanes[0].CenterPose.position;
            PutDownHintUI.gameObject.SetActive(true);
            isShow = true;
            pdhUIIsShow = true;
        }
        if (isShow)
        {
            // Projects the anchor through Camera.main each frame, so the hint stays over the same
            // world point as the device moves.
            PutDownHintUI.rectTransform().position = Camera.main.WorldToScreenPoint(_putHintRoot.transform.position);
        }
    }

    public void VisiableARGenerObj(bool isshow)
    {
        ArGenerators.SetActive(isshow);
    }
    private void VisiableSearchingUI(bool isRead)
    {
        if (SearchingForPlaneUI == null)
            return;

        SearchingForPlaneUI.SetActive(!isRead);
    }
    /// <summary>
    /// True as soon as any one plane is tracking; an empty list gives false.
    /// </summary>
    private bool CheckPlane()
    {
        for (int i = 0; i < m_AllPlanes.Count; i++)
        {
            if (m_AllPlanes[i].TrackingState == TrackingState.Tracking)
            {
                return true;
            }
        }
        return false;
    }


    private void _UpdateApplicationLifecycle()
    {
        // Only allow the screen to sleep when not tracking.
        if (Session.Status != SessionStatus.Tracking)
        {
            // Lets the screen sleep after 15 seconds whenever ARCore is not tracking.
            Screen.sleepTimeout = 15;
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }
}
