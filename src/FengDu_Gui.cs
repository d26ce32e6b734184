/*
 * Shows or hides an object, plays a sound when it is clicked, and passes its child's camera-exit
 * notice on together with its own Id. SetBgm must run before OnClick, because it creates the
 * AudioSource. The first click loads the clip from BGMUrl through AudioClipManager and plays it in
 * PlayClickSound. Later clicks replay the cached clip unless it is already playing.
 */
using GoogleARCore;
using UnityEngine;

public class FengDu_Gui : MonoBehaviour
{
    public bool IsActive { get; set; }

    public string Id;
    public System.Action<string> OnExitCameraEvent;
    private string BGMUrl;
    private AudioClip myBgmClip;
    private AudioSource asPlayer;

    // Use this for initialization
    void Start()
    {
        OutCameraTool tool = this.GetComponentInChildren<OutCameraTool>();
        if (tool != null)
        {
            // Subscribed only once, in Start, so an OutCameraTool added to the children later is
            // not listened to.
            tool.OnExitCamera += OnExitCamera;
        }
    }

    public void SetBgm(string url)
    {
        if (asPlayer == null)
        {
            asPlayer = gameObject.AddComponent<AudioSource>();
            asPlayer.playOnAwake = false;
            asPlayer.loop = false;
            asPlayer.volume = 1;
        }
        BGMUrl = url;
    }

    void PlayClickSound(bool isloop, AudioClip clip)
    {
        myBgmClip = clip;
        asPlayer.clip = clip;
        asPlayer.Play();
    }

	public void Active()
    {
        gameObject.SetActive(true);
        IsActive = true;
    }
    public void Unactive()
    {
        gameObject.SetActive(false);
        IsActive = false;
    }
    public void OnClick()
    {
        IsActive = false;
        if (myBgmClip == null)
        {
            AudioClipManager.PlaySound(BGMUrl, false, PlayClickSound);
        }
        else
        {
            if (!asPlayer.isPlaying)
            {
                asPlayer.Play();
            }
        }

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnExitCamera()
    {
        if (OnExitCameraEvent != null)
        {
            OnExitCameraEvent(Id);
        }
    }

    public void RestPos(Vector3 pos)
    {
        transform.position = pos;
        // Zeroing y turns the object toward the camera about the vertical axis only, so it never
        // tilts up or down.
        var forward = Camera.main.transform.position - transform.position;
        forward.y = 0;
        transform.rotation = Quaternion.LookRotation(forward, transform.up);
    }
}
