/*
 * Shows the game-over panel with a message and a pop-in animation, and passes restart and exit
 * clicks to caller-set callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 游戏结束
/// </summary>
public class UI_GameOver : UI_BasePanel
{
    public System.Action Act_Restart { get; set; }
    public System.Action Act_Exit { get; set; }

    private RectTransform rect;
    public Text tex;
    public Button Btn_Restart;
    private void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    public override void Start()
    {
        Btn_Restart.onClick.AddListener(() =>
        {
            // Act_Restart must be assigned before a click; the panel closes after it runs.
            Act_Restart();
            OnExit();
        });

        Btn_Exit.onClick.AddListener(() =>
        {
            Act_Exit();
        });
    }

    public void OnEnter(string info)
    {
        tex.text = info;
        OnEnter();

        // The panel grows from zero to full size over 0.3 seconds.
        rect.localScale = Vector3.zero;
        rect.DOScale(Vector3.one,0.3f);
    }

    void Update()
    {
        
    }
}
