// Scene 1, ARMain: the model browser (category banner, paged model icons, paging dots), the AR camera rig
// (session, plane scanning, plane surfaces), its hints, the collect and top buttons, tips, the two tutorials,
// the joystick and EasyTouch. The model list's sample values (String_ModelType/String_ModelInfo) live here.
using System.Linq;
using GoogleARCore;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.UI;

public static class Scene1ARMain
{
    public const string ModelTypes = "[{\"mcId\":\"1\",\"mcName\":\"动物\"},{\"mcId\":\"2\",\"mcName\":\"恐龙\"}]";

    // id, name, package name, on the device, favourite. The bundles of 101-104 and 111 ship in example/data.
    static readonly string[] Models =
    {
        "101 小熊 Bear 1 1", "102 小猫 Cat 1 0", "103 小狗 Dog 1 0", "104 小鸭 Duck 0 0", "105 狐狸 Fox 0 0", "106 青蛙 Frog 0 0",
        "107 小马 Horse 0 0", "108 狮子 Lion 0 0", "109 熊猫 Panda 0 0", "110 小猪 Pig 0 0", "111 兔子 Rabbit 0 0", "112 老虎 Tiger 0 0",
    };

    /// <summary>
    /// ModelInfo turns each Models entry into one JSON object by splitting on single spaces and
    /// reading fixed positions (id, name, package, on-device flag, favourite flag), so no field may
    /// contain a space. For example, "104 小鸭 Duck 0 0" gives mPName "Duck", dUrl ending in
    /// "/Duck.lk", sUrl under persistentDataPath/icons/Duck.png, an empty mPath because the fourth
    /// field is "0", and collect "false". "101 小熊 Bear 1 1" gives mPath "/sdcard/lk/Bear/" and
    /// collect "true".
    /// </summary>
    static string ModelInfo() => "[" + string.Join(",", Models.Select(m => m.Split(' ')).Select(m =>
        $"{{\"mId\":\"{m[0]}\",\"mName\":\"{m[1]}\",\"mPName\":\"{m[2]}\",\"mVersion\":\"1\",\"dUrl\":\"https://models.example/{m[2]}.lk\"," +
        $"\"sUrl\":\"file://{Application.persistentDataPath}/icons/{m[2]}.png\",\"mPath\":\"{(m[3] == "1" ? "/sdcard/lk/" + m[2] + "/" : "")}\"," +
        $"\"collect\":\"{(m[4] == "1" ? "true" : "false")}\"}}")) + "]";

    /// <summary>
    /// Passes the object to Engine.MakeAsset and returns it, so a prefab can be made inline inside
    /// the argument lists below.
    /// </summary>
    static GameObject Prefab(GameObject g) { Engine.MakeAsset(g); return g; }
    /// <summary>
    /// Places the text at half the given width and height with that same size. This is the
    /// convention the children here use to centre on a parent of that size, so a label sized like
    /// its button covers it.
    /// </summary>
    static Text Label(Transform parent, string text, float w = 200, float h = 60) => Kit.Text("Label", parent, w / 2, h / 2, w, h, text);

    public static void Build()
    {
        // The AR camera rig: the session (plane finding set by ScanPlaneController), plane surfaces, the phone's camera.
        var rig = Kit.ArDevice();
        Kit.MainCamera("First Person Camera", rig.transform);
        // Built inactive and handed to ScanPlaneController below as ArGenerators.
        var generators = Kit.Obj("ARGenerators", active: false);
        rig.Add<ARSurfaceManager>(("m_surfaceMaterial", new Material(Shader.Find("Unlit/Transparent"))));

        Kit.Obj("EasyTouch").Add<EasyTouch>();
        Kit.EventSystem();
        var canvas = Kit.Canvas("Canvas");

        // Plane hints: searching (a swinging hand) and the put-down marker that follows the plane.
        var searching = Kit.UI("SearchingForPlane", canvas, 540, 1100, 600, 400, active: false);
        var bg = Kit.Image("Background", searching.transform, 300, 200, 600, 400);
        searching.Add<UI_SearchingForPlane>(("bg", bg), ("hand", Kit.Image("Hand", searching.transform, 300, 250, 100, 100)),
            ("text", Kit.Text("SearchingText", searching.transform, 300, 60, 600, 80)));
        var putDown = Kit.Image("PutDownHint", canvas, 540, 960, 150, 150, active: false);
        // Turning off raycastTarget keeps the marker from taking pointer events while it sits over
        // the view.
        putDown.raycastTarget = false;
        rig.Add<ScanPlaneController>(("SearchingForPlaneUI", searching), ("PutDownHintUI", putDown.rectTransform), ("ArGenerators", generators));

        // The category banner: one button per category (prefab) and the favourites button.
        var bannerGo = Kit.Image("ModelTypeBanner", canvas, 540, 1650, 1080, 120).gameObject;
        var bannerRoot = Kit.UI("BannerRoot", bannerGo.transform, 440, 60, 860, 120);
        bannerRoot.Add<HorizontalLayoutGroup>(("spacing", 20f));
        // The button has no parent because it becomes the banner's buttonPrefab and is never shown
        // directly.
        var typeButton = Kit.Button("TypeButton", null, 0, 0, 200, 100);
        var typeLabel = Label(typeButton.transform, "", 200, 100);
        typeLabel.fontSize = 40;
        typeButton.gameObject.Add<UI_BannerButton>(("rect", typeButton.transform as RectTransform), ("tex", typeLabel));
        var collectList = Kit.Button("CollectListButton", bannerGo.transform, 990, 60, 160, 100);
        Label(collectList.transform, "收藏", 160, 100);
        var banner = bannerGo.Add<UI_ModelTypeBanner>(("UIRoot", bannerRoot.transform), ("buttonPrefab", Prefab(typeButton.gameObject)), ("btn_Collection", collectList));

        // The model list: a ScrollRect over pages of ten icons (prefab), paging dots (prefab) under it.
        var list = Kit.UI("IconsPanel", canvas, 540, 350, 1080, 500, active: false);
        list.Add<Image>().color = new Color(0, 0, 0, 0.3f);
        list.AddComponent<RectMask2D>();
        // A pivot at the left edge with x 0 anchors the content to the panel's left side. As the
        // ContentSizeFitter widens it to its preferred width, pages are added to the right.
        var root = Kit.UI("IconsRoot", list.transform, 0, 250, 1080, 500).transform as RectTransform;
        root.pivot = new Vector2(0, 0.5f);
        root.gameObject.Add<HorizontalLayoutGroup>();
        root.gameObject.Add<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        list.Add<ScrollRect>().content = root;
        // Vertical scrolling is off, so the list only pages sideways.
        list.GetComponent<ScrollRect>().vertical = false;
        // A page is the same 1080×500 as the panel, so one page fills the view.
        var page = Kit.UI("IconPage", null, 0, 0, 1080, 500);
        for (int i = 0; i < 10; i++)
        {
            // The icons form five columns and two rows. The column is i % 5 and the row is i / 5,
            // with 216 = 1080 / 5 between centres. For example, i = 7 gives column 2 and row 1, so
            // the icon is at (540, 145).
            var icon = Kit.Button("Icon", page.transform, 108 + 216 * (i % 5), 375 - 230 * (i / 5), 180, 180);
            Kit.Text("Download", icon.transform, 140, 40, 80, 40, "下载");
            // The loading image starts inactive and is passed to UI_ModelIcon as loadingImage.
            var loading = Kit.Image("Loading", icon.transform, 90, 90, 100, 100, active: false);
            Label(loading.transform, "下载中", 100, 100);
            icon.gameObject.Add<UI_ModelIcon>(("loadingImage", loading));
        }
        page.Add<UI_IconPage>();
        var pagings = Kit.UI("Pagings", list.transform, 540, 30, 300, 30);
        pagings.Add<HorizontalLayoutGroup>(("spacing", 20f));
        // The dot prefab is a child-less 30×30 image; pagingsPanel gets it as pagingPrefab
        // together with the active and inactive colours and the 1.5× active size.
        var dot = Prefab(Kit.Image("Dot", null, 0, 0, 30, 30).gameObject);
        var paging = pagings.Add<UI_PagingsPanel>(("ActiveColor", Color.white), ("unActiveColor", Color.gray),
            ("ActiveSize", new Vector3(1.5f, 1.5f, 1)), ("pagingPrefab", dot));
        var icons = list.Add<UI_IconsPanel>(("root", root.transform), ("pagePrefab", Prefab(page)), ("pagingsPanel", paging));

        // The current model's collect buttons (collected / not), the top buttons, tips.
        var collect = Kit.UI("CollectButtons", canvas, 980, 1450, 160, 160, active: false);
        var btnCollect = Kit.Button("Btn_Collect", collect.transform, 80, 80, 140, 140);
        Label(btnCollect.transform, "已收藏", 140, 140);
        // Btn_UnC shares Btn_Collect's position and size, so both fill the same spot in
        // CollectButtons.
        var btnUnC = Kit.Button("Btn_UnC", collect.transform, 80, 80, 140, 140);
        Label(btnUnC.transform, "收藏它", 140, 140);
        var collectButtons = collect.Add<UI_CollectButtons>(("btn_Collect", btnCollect), ("btn_UnC", btnUnC));
        var top = Kit.UI("TopButtons", canvas, 540, 1820, 1080, 200);
        top.Add<UI_TopButtons>(("btn_Return", Kit.Button("ReturnButton", top.transform, 100, 100, 150, 120)),
            ("btn_Clear", Kit.Button("ClearButton", top.transform, 980, 100, 150, 120)));
        var tips = Kit.Image("Tips", canvas, 540, 700, 800, 100, active: false);
        // Like the put-down marker, the tips image takes no pointer events.
        tips.raycastTarget = false;
        tips.gameObject.Add<UI_Tips>(("tex", Kit.Text("TipsText", tips.transform, 400, 50, 800, 100)), ("targetColor", new Color(1, 1, 1, 0.3f)));
        var opTips = Kit.UI("OperationTips", canvas, 540, 1300, 800, 100, active: false);
        var opTipsPanel = opTips.Add<UI_OperationTipsPanel>(("tex", Kit.Text("OperationTipsText", opTips.transform, 400, 50, 800, 100, "点击平面放置模型")),
            ("targetColr", Color.yellow));

        // Tutorials: A steps through its sub-panels with Next (after the first placement); B points at the icons.
        var teachA = Kit.Image("TeachPanelA", canvas, 540, 960, 1080, 1920, active: false);
        // Select's index numbers the steps from Step1. ToArray runs the lazy Select once: without
        // it, each enumeration by the component would build a new set of step objects.
        var steps = new[] { "点击模型可以选中它", "双指缩放旋转模型", "双击模型可以删除它" }.Select((s, i) =>
        {
            var step = Kit.Image("Step" + (i + 1), teachA.transform, 540, 1100, 900, 600, active: false);
            Kit.Text("StepText", step.transform, 450, 300, 900, 100, s);
            return step;
        }).ToArray();
        // MySubPanels receives the steps in order; each step is created inactive.
        teachA.gameObject.Add<UI_TeachPanelTypeA>(("MySubPanels", steps), ("Btn_Next", Kit.Button("NextButton", teachA.transform, 540, 400, 300, 120)));
        var teachB = Kit.UI("TeachPanelB", canvas, 540, 900, 1000, 200, active: false);
        Kit.Text("TeachBText", teachB.transform, 500, 100, 1000, 200, "点击下方的模型图标, 选择一个模型");
        var teachPanelB = teachB.Add<UI_TeachPanelTypeB>();

        // The joystick walks the current model; its arrow shows the stick's direction while held.
        var joy = Kit.Image("Joystick", canvas, 200, 800, 300, 300).gameObject;
        // The ETCJoystick sits on the joystick image, and the same component is handed to
        // GameCtrl_ARMain below.
        var stick = joy.Add<ETCJoystick>();
        // The arrow is centred on the 300×300 joystick and given to JoystickExtend as its ima
        // transform.
        joy.Add<JoystickExtend>(("ima", Kit.Image("Arrow", joy.transform, 150, 150, 100, 100).transform));

        // UICtrl_ARMain gets references to the banner, icon list, collect buttons, tips and both
        // tutorials.
        var ui = Kit.Obj("UICtrl").Add<UICtrl_ARMain>(("typeBanner", banner), ("iconsPanel", icons), ("collectButtons", collectButtons),
            ("tipsPanel", tips.GetComponent<UI_Tips>()), ("tPanelA", teachA.GetComponent<UI_TeachPanelTypeA>()), ("tPanelB", teachPanelB));
        // ModelInfo() runs here, once per build, so the icon paths use
        // Application.persistentDataPath as it is at that moment. GameCtrl_ARMain takes both JSON
        // strings as they are.
        Kit.Obj("GameCtrl").Add<GameCtrl_ARMain>(("myUICtrl", ui), ("tipsPanel", opTipsPanel), ("joystick", stick),
            ("String_ModelType", ModelTypes), ("String_ModelInfo", ModelInfo()));
    }
}
