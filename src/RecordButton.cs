using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 拍照/录像按钮: a short press fires onClick (a photo); holding it past holdTime records a video
/// until the release, and that release takes no photo.
/// </summary>
public class RecordButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public event Action onClick;
    [SerializeField]
    private float holdTime = 0.5f;
    private bool isDown;
    private bool isLongPress;
    private bool isRecording;
    private float downTime;

    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        isLongPress = false;
        downTime = Time.time;
    }

    private void Update()
    {
        // Recording starts once per press; StartRecording returns false when it could not start.
        if (isDown && !isLongPress && Time.time - downTime >= holdTime)
        {
            isLongPress = true;
            isRecording = RecordCtrl.Instance.StartRecording();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        if (isRecording)
        {
            isRecording = false;
            RecordCtrl.Instance.StopRecording();
        }
        else if (!isLongPress && onClick != null)
        {
            onClick();
        }
    }
}
