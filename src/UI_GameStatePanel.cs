/*
 * Shows the remaining time and the score. Its Start hides the loading screen through SDKManager
 * and makes the return button stop the background music before returning to the main view.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_GameStatePanel : UI_BasePanel
{
    [SerializeField]
    Button btn_Return;
    [SerializeField]
    Text Time;
    [SerializeField]
    Text Score;

    void Start()
    {
        btn_Return.onClick.AddListener(() => {
            AudioPlayer.Instance.StopBGM();
            SDKManager.Instance.ReturnToMain();
        });
        SDKManager.Instance.HideLoading();
    }

    public void SetTime(int time)
    {
        Time.text = time.ToString();
    }

    public void SetScore(int score)
    {
        // For example, 120 is shown as "得分: 120".
        Score.text = "得分: " + score;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
