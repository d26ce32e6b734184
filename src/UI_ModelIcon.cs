/*
 * Drives a single model icon button. Active shows the icon, names it after the model id, shows a
 * download marker when the model has no local path, and sets the thumbnail from SpriteCacheManager
 * or through a coroutine that downloads and caches it. It then registers with
 * UI_IconsPanel.Instance, which routes clicks and download-state calls back by that id.
 * StartDownload spins loadingImage until IsDownloaded or DownloadFailed cancels the spin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_ModelIcon : MonoBehaviour
{
    private Transform dicon;
    /// <summary>
    /// Lazily resolves the first child, so the marker must stay at child index 0.
    /// </summary>
    private Transform downloadIcon
    {
        get
        {
            if (dicon == null)
            {
                dicon = this.transform.GetChild(0);
            }
            return dicon;
        }
    }
    private Button btn;
    private Image ima;
    [SerializeField]
    private Image loadingImage;

    void Awake()
    {
        btn = GetComponent<Button>();
        ima = GetComponent<Image>();
        this.btn.onClick.AddListener(OnClick);
    }

    public void Active(ARModelInfo_server mi)
    {
        // An empty mPath counts as not downloaded.
        Active(mi.mId, mi.sUrl, !mi.mPath.Equals(string.Empty));
    }

    public void Active(string mId, string sUrl, bool isDownloaded)
    {
        gameObject.SetActive(true);
        IsDownloaded(isDownloaded);
        // The name is the dictionary key in UI_IconsPanel and the id that OnClick sends.
        name = mId;
        Sprite cachedSprite;
        if (SpriteCacheManager.GetSprite(sUrl, out cachedSprite))
        {
            if (ima == null)
            {
                ima = GetComponent<Image>();
            }
            ima.sprite = cachedSprite;
            ima.enabled = true;
        }
        else
        {
            // Started by name, so the sprite appears only after the download finishes.
            StartCoroutine("LoadImage", sUrl);
        }

        UI_IconsPanel.Instance.AddIconButton(this);
    }

    public void UnActive()
    {
        if (ima == null)
        {
            ima = GetComponent<Image>();
        }
        ima.enabled = false;
        downloadIcon.gameObject.SetActive(false);
    }

    public void StartDownload()
    {
        // Cancels every pending invoke on this component, so repeated calls do not stack extra
        // rotations.
        CancelInvoke();
        downloadIcon.gameObject.SetActive(false);
        loadingImage.gameObject.SetActive(true);
        // 30 degrees every 1/12 second gives one full turn per second.
        InvokeRepeating("RotateIcon", 0, 1f / 12);
    }
    private void RotateIcon()
    {
        loadingImage.transform.Rotate(new Vector3(0, 0, -30));
    }
    public void IsDownloaded()
    {
        CancelInvoke("RotateIcon");
        this.loadingImage.gameObject.SetActive(false);
    }

    public void DownloadFailed()
    {
        CancelInvoke("RotateIcon");
        this.loadingImage.gameObject.SetActive(false);
        this.downloadIcon.gameObject.SetActive(true);
    }
    public void IsDownloaded(bool isDownloaded)
    {
        // The marker is visible only for models that are not downloaded.
        this.downloadIcon.gameObject.SetActive(!isDownloaded);
    }

    private void OnClick()
    {
        UI_IconsPanel.Instance.ModelIconClick(this.name);
    }

    IEnumerator LoadImage(string path)
    {
        WWW www = new WWW(path);
        yield return www;

        Texture2D texture = www.texture;
        // A failed request gives a placeholder texture, which is neither shown nor cached.
        bool failed = !string.IsNullOrEmpty(www.error);
        www.Dispose();
        if (!failed && texture != null)
        {
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            ima.sprite = sprite;
            ima.enabled = true;
            // Cached by URL, so a later Active with the same URL uses the cache and skips the
            // request.
            SpriteCacheManager.AddSprite(path, sprite);
        }
    }
}
