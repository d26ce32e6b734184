/*
 * Switches ARCore plane detection on and off through a single boolean property. Awake registers
 * the static instance, caches the ARCoreSession on the same GameObject and hooks ChangedConfig
 * into OnScanModelChanged. After that, assigning IsScanPlane rewrites the plane-finding mode of
 * the session's config.
 */
using GoogleARCore;
using UnityEngine;
using UnityEngine.UI;

public class ARCoreSessionController : MonoBehaviour
{
    public static ARCoreSessionController Instance = null;
    private ARCoreSession arSession;
    [SerializeField]
    protected bool _isScanPlane=false;
    public bool IsScanPlane
    {
        get
        {
            return _isScanPlane;
        }

        set
        {
            // Assigning the current value returns early, so listeners only hear real changes. A
            // value set in the Inspector never raises the event by itself.
            if (_isScanPlane == value)
            {
                return;
            }
            _isScanPlane = value;
            if (OnScanModelChanged != null)
            {
                OnScanModelChanged(_isScanPlane);
            }
        }
    }
    public System.Action<bool> OnScanModelChanged;
    // Use this for initialization
    void Awake()
    {
        Instance = this;
        arSession = GetComponent<ARCoreSession>();
        OnScanModelChanged += ChangedConfig;
    }

    // Use this for initialization
    void Start()
    {
       
    }
    private void OnEnable()
    {
       
    }
    void ChangedConfig(bool isScanPlane)
    {
        if (isScanPlane)
        {//启动平面检测
            arSession.SessionConfig.PlaneFindingMode = DetectedPlaneFindingMode.HorizontalAndVertical;
        }
        else
        {//关闭平面检测
            arSession.SessionConfig.PlaneFindingMode = DetectedPlaneFindingMode.Disabled;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnDestroy()
    {
       
    }

   
}
