/*
 * Drives the Animator found on this object or its children by trigger name. It remembers the last
 * trigger so the clip plays again when the component is re-enabled. At Start it also caches the
 * controller's parameters and the layer-0 clips then playing, for subclasses and for index-based
 * playback.
 */
using UnityEngine;

public class AnimationCtrl : MonoBehaviour
{

    protected Animator animaCtrl;
    public Animator AnimaCtrl
    {
        get
        {
            // The Animator is looked up on first access and cached. If none is found, the miss is
            // logged and the lookup runs again on the next access, so callers get null until an
            // Animator exists.
            if (animaCtrl == null)
            {
                animaCtrl = GetComponentInChildren<Animator>();
                if (animaCtrl == null)
                {
                    Debug.Log("Animator Controller Is Null!");
                }
            }
            return animaCtrl;
        }
        set
        {
            animaCtrl = value;
        }
    }
    protected AnimatorControllerParameter[] parameters;
    protected AnimatorClipInfo[] clips;
    protected string currentClip = string.Empty;

    public virtual void Start()
    {

       parameters=AnimaCtrl.parameters;
       // Only the layer-0 clips playing at the moment Start runs are kept. PlayForIndex indexes
       // into this snapshot.
       clips = AnimaCtrl.GetCurrentAnimatorClipInfo(0);
    }

    public virtual void OnEnable()
    {
        // Before any PlayOneClip call, currentClip is empty and nothing is replayed. After that,
        // the last trigger fires again each time the object is reactivated.
        if (currentClip!=string.Empty)
        {
            PlayOneClip(currentClip);
        }
    }

    public virtual void PlayOneClip(string parameterName)
    {
        currentClip = parameterName;
        AnimaCtrl.SetTrigger(parameterName);
        Debug.Log("播放了动画:"+ parameterName);
    }

    public void PlayForIndex(int index)
    {
        // Only the upper bound is checked, so the index must be zero or more.
        if (index < clips.Length)
        {
            AnimaCtrl.Play(clips[index].clip.name);
        }
    }

    private void Update()
    {
     
    }
}
