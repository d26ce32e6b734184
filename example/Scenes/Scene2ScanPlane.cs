// Scene 2, ScanPlane: the AR camera rig with ScanPlaneController (searching hint, put-down hint, plane visuals),
// GameCtrl_ScanPlane and the UI canvas (UICtrl_ScanPlane, the teaching panel, the record button); the record canvas
// holds RecordCtrl with its preview and share panels. Scene 3 shares the rig and the record UI.
using GoogleARCore;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.UI;

public static class Scene2ScanPlane
{
    public static void Build()
    {
        var device = Rig();
        var gens = Kit.Obj("ARGenerators", active: false);
        Kit.Obj("PlaneVisualizer", gens.transform);
        Kit.Obj("PointCloud", gens.transform);
        var ui = Kit.Canvas("Canvas");
        var search = Kit.UI("SearchingForPlane", ui, 540, 1300, 800, 400, false);
        search.Add<UI_SearchingForPlane>(("bg", Kit.Image("SearchingBg", search.transform, 400, 200, 800, 400)),
            ("hand", Kit.Image("Hand", search.transform, 400, 250, 150, 150)), ("text", Kit.Text("SearchingText", search.transform, 400, 60, 800, 100)));
        var hint = Panel("PutDownHint", ui, 540, 700, 300, 300, "点击平面放下模型", false);
        hint.raycastTarget = false;
        device.Add<ScanPlaneController>(("SearchingForPlaneUI", search), ("PutDownHintUI", hint.rectTransform), ("ArGenerators", gens));
        var (rec, teach) = RecordUI(ui);
        Kit.Obj("GameCtrl_ScanPlane").Add<GameCtrl_ScanPlane>(("uiCtrl", ui.gameObject.Add<UICtrl_ScanPlane>(("recordCtrl", rec), ("tPanelA", teach))));
    }

    // The ARCore device: the session (its config with an image database) and the first person camera.
    internal static GameObject Rig()
    {
        var device = Kit.ArDevice();
        Kit.MainCamera("First Person Camera", device.transform);
        Kit.Obj("EasyTouch").Add<EasyTouch>();
        Kit.EventSystem();
        return device;
    }

    // An image with a line of text on it (the art is a placeholder).
    static Image Panel(string name, Transform parent, float x, float y, float w, float h, string text, bool active = true)
    {
        var i = Kit.Image(name, parent, x, y, w, h, active);
        Kit.Text(name + "Text", i.transform, w / 2, h / 2, w, 100, text);
        return i;
    }

    // The teaching panel and the record button on the game's canvas; RecordCtrl, the preview and the share panel on
    // their own canvas, which stays when the game's canvas is hidden.
    internal static (RecordCtrl, UI_TeachPanelTypeA) RecordUI(Transform ui)
    {
        var t = Kit.UI("TeachPanel", ui, 540, 960, 1080, 1920, false);
        var teach = t.Add<UI_TeachPanelTypeA>(("MySubPanels", new[] {
                Panel("Teach1", t.transform, 540, 1100, 800, 800, "点击录制按钮拍照", false),
                Panel("Teach2", t.transform, 540, 1100, 800, 800, "长按录制按钮录像", false) }),
            ("Btn_Next", Kit.Button("TeachNext", t.transform, 540, 500)));
        var button = Panel("RecordButton", ui, 540, 200, 200, 200, "拍照/长按录像", false).gameObject.Add<RecordButton>();

        var rc = Kit.Canvas("RecordCanvas", null, 1);
        var s = Kit.UI("ScreenShotPanel", rc, 540, 960, 1080, 1920, false);
        s.Add<Image>();
        var loading = Kit.Text("Loading", s.transform, 540, 1050, 600, 100, "视频生成中...").gameObject;
        loading.SetActive(false);
        var shot = s.Add<UI_ScreenShotPanel>(("loadingText", loading),
            ("myImage", Kit.UI("Picture", s.transform, 540, 1050, 810, 1440, false).Add<RawImage>()),
            ("btn_return", Kit.Button("Return", s.transform, 120, 1820)), ("btn_save", Kit.Button("Save", s.transform, 540, 150)),
            ("btn_share", Kit.Button("Share", s.transform, 900, 150)), ("btn_playVideo", Kit.Button("PlayVideo", s.transform, 540, 1050, active: false)),
            ("saveComplete", Panel("Saved", s.transform, 540, 150, 200, 100, "已保存", false)),
            ("saveCompleteTipImage", Panel("SaveTip", s.transform, 540, 960, 600, 150, "", false)));

        var p = Kit.UI("SharePanel", rc, 540, 960, 1080, 1920, false);
        p.Add<Image>();
        var fail = Panel("ShareFail", p.transform, 540, 960, 600, 400, "分享失败", false);
        var share = p.Add<UI_SharePanel>(("btn_Cancel", Kit.Button("ShareCancel", p.transform, 540, 150)),
            ("btn_PYQ", Kit.Button("PYQ", p.transform, 240, 500)), ("btn_WX", Kit.Button("WX", p.transform, 540, 500)),
            ("btn_QQ", Kit.Button("QQ", p.transform, 840, 500)), ("FailPanel", fail.gameObject),
            ("SucceedPanel", Panel("ShareSucceed", p.transform, 540, 960, 600, 400, "分享成功", false).gameObject),
            ("shareButton", Kit.Button("ShareConfirm", p.transform, 540, 300)), ("failButton", Kit.Button("FailConfirm", fail.transform, 300, 100)));
        return (rc.gameObject.Add<RecordCtrl>(("ssPanel", shot), ("sharePanel", share), ("rButton", button)), teach);
    }
}
