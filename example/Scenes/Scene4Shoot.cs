// Scene 4, Shoot (bat): ghosts appear in front of the camera and a tap hits them. GameCtrl_Shoot reads bat/config.txt;
// its UI controller holds the state panel (return, time, score), the blinking tip and the game-over panel.
using UnityEngine;
using UnityEngine.UI;

public static class Scene4Shoot
{
    public static void Build()
    {
        Kit.MainCamera();
        Kit.EventSystem();
        var canvas = Kit.Canvas("Canvas");
        var state = Kit.UI("GameStatePanel", canvas, 540, 1760, 1080, 160);
        state.Add<UI_GameStatePanel>(("btn_Return", Kit.Button("ReturnButton", state.transform, 120, 80)),
            ("Time", Kit.Text("TimeText", state.transform, 540, 80, 300, 100)),
            ("Score", Kit.Text("ScoreText", state.transform, 900, 80, 300, 100)));
        var tip = Kit.Image("TipPanel", canvas, 540, 250, 900, 150, active: false);
        tip.gameObject.Add<UI_Tips>(("tex", Kit.Text("TipText", tip.transform, 450, 75, 860, 120)), ("targetColor", new Color(1, 1, 1, 0.3f)));
        var over = Kit.Image("GameOverPanel", canvas, 540, 960, 800, 600, active: false);
        over.gameObject.Add<UI_GameOver>(("tex", Kit.Text("GameOverText", over.transform, 400, 400, 700, 200)),
            ("Btn_Restart", Kit.Button("RestartButton", over.transform, 250, 100)), ("Btn_Exit", Kit.Button("ExitButton", over.transform, 550, 100)));
        var ui = Kit.Obj("UICtrl").Add<UICtrl_Cube>(("overPanel", over.GetComponent<UI_GameOver>()),
            ("statePanel", state.GetComponent<UI_GameStatePanel>()), ("tipPanel", tip.GetComponent<UI_Tips>()));
        Kit.Obj("GameCtrl").Add<GameCtrl_Shoot>(("uiCtrl", ui));
    }
}
