/*
 * Shows a captured screenshot or a recorded video preview and forwards return, save, share and
 * play actions to RecordCtrl.Instance. ShowVidio shows a still with a loading text until
 * MakeVidioComplete swaps in a RenderTexture and reveals the play button. SaveResult swaps the
 * save button for a completion marker and can show a tip that fades out. OnExit returns all of
 * these elements to their hidden state for the next use.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class UI_ScreenShotPanel : UI_BasePanel
{
    [SerializeField]
    private GameObject loadingText;

    [SerializeField]
    private RawImage myImage;

    [SerializeField]
    private Button btn_return;
    [SerializeField]
    private Button btn_save;
    [SerializeField]
    private Button btn_share;
    [SerializeField]
    private Button btn_playVideo;

    [SerializeField]
    private Image saveComplete;
    [SerializeField]
    private Image saveCompleteTipImage;
    private bool isSaved;
    void Start()
    {
        btn_return.onClick.AddListener(OnCancel);
        btn_save.onClick.AddListener(SaveClick);
        btn_share.onClick.AddListener(ShareClick);
        btn_playVideo.onClick.AddListener(PlayVideo);


    }

    public override void OnExit()
    {
        base.OnExit();
        // Reset here so that each capture begins unsaved.
        isSaved = false;
        btn_save.gameObject.SetActive(true);
        saveComplete.gameObject.SetActive(false);
        saveCompleteTipImage.gameObject.SetActive(false);
        loadingText.SetActive(false);
        myImage.gameObject.SetActive(false);
        btn_playVideo.gameObject.SetActive(false);
    }

    public void ShowImage(Texture2D texture)
    {
        this.OnEnter();
        this.myImage.gameObject.SetActive(true);
        myImage.texture = texture;
    }

    public void MakeVidioComplete(RenderTexture renderTextrue)
    {
        loadingText.SetActive(false);
        btn_playVideo.gameObject.SetActive(true);
        myImage.texture = renderTextrue;
    }

    private void PlayVideo()
    {
        btn_playVideo.gameObject.SetActive(false);
        RecordCtrl.Instance.PlayVideo();
    }

    public void ShowVidio(Texture2D texture)
    {
        base.OnEnter();
        loadingText.SetActive(true);
        myImage.gameObject.SetActive(true);
        myImage.texture = texture;
    }

    private void ShareClick()
    {
        RecordCtrl.Instance.ShareClick();
    }

    private void SaveClick()
    {
        // isSaved is set only when RecordCtrl accepts the request; the buttons change later, in
        // SaveResult.
        if (RecordCtrl.Instance.SaveClick())
        {
            isSaved = true;
        }
    }

    public void SaveResult(bool success, string show)
    {
        // After a failure the save button stays visible so the user can try again.
        btn_save.gameObject.SetActive(!success);
        saveComplete.gameObject.SetActive(success);
        if (show == "show")
        {
            // The tip becomes visible only on success, although its text is set for both outcomes.
            saveCompleteTipImage.gameObject.SetActive(success);
            saveCompleteTipImage.GetComponentInChildren<Text>().text = success ? "保存到相册成功" : "保存到相册失败";
            // The fade starts 1.5 seconds after the tip appears.
            Invoke("Hideanimation", 1.5f);
        }
    }

    private void Hideanimation()
    {
        // The original color is kept so that it can be restored after the fade, leaving the tip
        // ready for reuse.
        Color tempcolor = saveCompleteTipImage.color;
        saveCompleteTipImage.DOColor(new Color(tempcolor.r, tempcolor.g, tempcolor.b, 0), 2f).OnComplete(() =>
        {
            saveCompleteTipImage.color = tempcolor;
        });

        Text tex = saveCompleteTipImage.GetComponentInChildren<Text>();
        tex.DOColor(new Color(1, 1, 1, 0), 2f).OnComplete(() =>
           {
               tex.color = Color.white;
               // The tip is hidden when the 2-second text fade ends, and the text is reset to
               // opaque white.
               saveCompleteTipImage.gameObject.SetActive(false);
           });
    }

    private void OnCancel()
    {
        // Recording is exited before the panel closes.
        RecordCtrl.Instance.ExitRecord();
        OnExit();
    }
}
