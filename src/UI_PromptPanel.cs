/*
 * A prompt panel whose close button, wired in Start, calls the inherited OnExit.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class UI_PromptPanel : UI_BasePanel
{
    [SerializeField]
    private Button btn_close;
    [SerializeField]
    private UI_PagingsPanel pagingsPanel;
    [SerializeField]
    private mirovio_SRect srect;
    // Use this for initialization
    void Start()
    {
        btn_close.onClick.AddListener(OnExit);
    }
    void OnDestroy()
    {
    }
    private void Update()
    {
    }
    private void ChangePage(bool isNext)
    {
    }
}
