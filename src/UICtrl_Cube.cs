/*
 * Gives GameCtrl_Cube a single front for the stacking game's UI panels. It hands restart and exit
 * callbacks to the game-over panel, forwards score and time updates to the state panel, and passes
 * tip text to the tip panel. GameCtrl_Cube supplies the callbacks in its Start and subscribes
 * OnScoreChanged to score changes.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UICtrl_Cube : MonoBehaviour
{
    [SerializeField]
    private UI_GameOver overPanel;
    [SerializeField]
    private UI_GameStatePanel statePanel;
    [SerializeField]
    private UI_Tips tipPanel;

    private void Start()
    {
    }

    /// <summary>
    ///  设置游戏结束界面 , 开始游戏界面的事件回调
    /// </summary>
    /// <param name="act_Restart"></param>
    /// <param name="act_Exit"></param>
    public void SetGameOverEvent(Action act_Restart , Action act_Exit)
    {
        // Assignment replaces any earlier callbacks instead of adding to them.
        overPanel.Act_Restart = act_Restart;
        overPanel.Act_Exit = act_Exit;
    }

    public void OnGameOver(string info)
    {
        overPanel.OnEnter(info);
    }

    /// <summary>
    /// 更新面板数据
    /// </summary>
    public void OnScoreChanged(int score)
    {
        statePanel.SetScore(score);
    }

    /// <summary>
    /// 设置面板数据
    /// </summary>
    public void InitUI(int residueTime)
    {
        // Prepares a round: zero score, the given remaining time, and the game-over panel closed.
        statePanel.SetScore(0);
        statePanel.SetTime(residueTime);
        overPanel.OnExit();
    }
    public void SetTime(int time)
    {
        statePanel.SetTime(time);
    }

    /// <summary>
    /// 底部弹出的提示面板
    /// </summary>
    /// <param name="info">提示信息</param>
    /// <param name="durationTime">显示的时间</param>
    public void Tip(string info , float durationTime , bool isBilibili = false)
    {
        tipPanel.OnEnter(info , durationTime , isBilibili);
    }
}
