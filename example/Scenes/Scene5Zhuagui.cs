// Scene 5, Zhuagui (catch the ghost): GameCtrl_Zhuagui reads zhuagui/config.txt and shows one ghost at a time; a tap
// on it shows its title and info in UICtrl_ZhuaGui's info panel.
using UnityEngine;
using UnityEngine.UI;

public static class Scene5Zhuagui
{
    public static void Build()
    {
        Kit.MainCamera();
        Kit.EventSystem();
        var canvas = Kit.Canvas("Canvas");
        var info = Kit.Image("InfoPanel", canvas, 540, 400, 1000, 500, active: false);
        var title = Kit.Text("TitleText", info.transform, 500, 420, 900, 100);
        var text = Kit.Text("InfoText", info.transform, 500, 200, 900, 300);
        var mugui = Kit.Image("MuguiPanel", canvas, 540, 1500, 600, 300, active: false);
        var egui = Kit.Image("EguiPanel", canvas, 540, 1500, 600, 300, active: false);
        var ui = Kit.Obj("UICtrl").Add<UICtrl_ZhuaGui>(("Panels", new[] { mugui, egui }), ("panelMugui", mugui), ("panelEgui", egui),
            ("myPanel", info.gameObject), ("tex_title", title), ("tex_info", text));
        Kit.Obj("GameCtrl").Add<GameCtrl_Zhuagui>(("myUiCtrl", ui));
    }
}
