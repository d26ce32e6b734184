// Scene 9, Tools: the app's remaining components, each set up as its scene holds it and used through its buttons
// and input: the debug and demo scripts (test03 ... MySelfDemoText, Test06 and TestVideoPlayer draw GUI buttons at
// the top left), the screenshot and recording tools, the AR session switch with the plane surfaces, and the small
// components (gray camera, particles, spinner, movers, models facing the camera, joystick, colour picker, pages).
using System.Collections.Generic;
using cn.sharerec;
using GoogleARCore;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Scene9Tools
{
    /// <summary>
    /// Places a named object on the floor at (x, 0, z) with a box collider. An Animator is added
    /// only when parameter names are given, and it receives them as its parameterNames, for example
    /// "animation:Int" for the Test03 and Player models.
    /// </summary>
    static GameObject Model(string name, float x, float z, params string[] parameters)
    {
        var g = Kit.Obj(name).At(x, 0, z);
        g.Add<BoxCollider>();
        if (parameters.Length > 0) g.Add<Animator>(("parameterNames", parameters));
        return g;
    }

    // Two columns of buttons on the right, top down.
    static int buttons;
    /// <summary>
    /// The position comes from the running count. The first 11 buttons take x 980 and later ones x
    /// 760, while y steps down 100 per row from 1850. So button 0 sits at (980, 1850), button 10 at
    /// (980, 850), and button 11 starts the second column at (760, 1850). Without a target only the
    /// name and position go to Kit.Button; with one, the target, method name and argument go along
    /// too.
    /// </summary>
    static Button Btn(string name, Transform canvas, Object target = null, string method = null, string argument = null)
    {
        int i = buttons++;
        float x = i < 11 ? 980 : 760, y = 1850 - i % 11 * 100;
        return target == null ? Kit.Button(name, canvas, x, y) : Kit.Button(name, canvas, x, y, target, method, argument);
    }

    static Image Pic(string name, Transform parent, float x, float y, float size = 100, bool active = true)
    {
        var i = Kit.Image(name, parent, x, y, size, size, active);
        // Turned off so these pictures are skipped by UI pointer raycasts.
        i.raycastTarget = false;
        return i;
    }

    public static void Build()
    {
        // The counter is static, so it is reset here; otherwise a second build of the scene would
        // carry on from the last button's position.
        buttons = 0;
        var cam = Kit.MainCamera().gameObject.At(0, 1, 0);
        var gray = cam.Add<GrayCameraTools>();
        var test111 = cam.Add<Test111>();
        // Starts disabled until the Test111On button turns it on.
        test111.enabled = false;
        Kit.Obj("EasyTouch").Add<EasyTouch>();
        Kit.EventSystem();
        Kit.Obj("Directional Light").transform.rotation = Quaternion.Euler(50, -30, 0);

        var device = Kit.ArDevice();
        var session = device.GetComponent<ARCoreSession>();
        // Added to the AR device object; the ScanPlaneOn and ScanPlaneOff buttons switch its
        // IsScanPlane property.
        var scan = device.Add<ARCoreSessionController>();
        Kit.Obj("ARSurfaceManager").Add<ARSurfaceManager>(("m_surfaceMaterial", new Material(Shader.Find("Unlit/Transparent"))));

        // Models on the floor in front of the camera (above the joystick and the colour picker on the screen).
        Model("Test03Model", -1, 5, "animation:Int").Add<test03>();
        // The player's controller is kept for the joystick's TestPlayerMove further down.
        var player = Model("Player", 1, 5, "animation:Int").Add<PlayerController>();
        Model("ShadowModel", 0, 6).Add<SkinnedMeshRenderer>().gameObject.Add<TestShadow>();
        var idle = new AnimationClip { name = "Idle" };
        var walk = new AnimationClip { name = "Walk", length = 2 };
        // The Animation holds both clips with Idle as its default, and Test04 is given the
        // two-second Walk clip; the Test04States button calls its Test method.
        var test04 = Model("Test04Model", -2, 7).Add<Animation>(("clips", new List<AnimationClip> { idle, walk }), ("m_Clip", idle))
            .gameObject.Add<Test04>(("clip", walk));
        var line = Kit.Obj("Line").Add<LineRenderer>();
        line.gameObject.Add<Test05>(("_lineR", line));
        var dancer = Model("Dancer", -1.5f, 8, "dance1", "dance2", "stop").Add<DanceAnimationCtrl>();
        var robot = Model("Robot", 0, 8, "wave", "idle").Add<RobotAnimationCtrl>();
        var yanwu = Model("YanWu", 1.5f, 8, "fly").Add<YanWuAnimationCtrl>();
        Model("LookAtModel", 2.5f, 6).Add<LookAtCamera>();
        Model("LookAwayModel", -2.5f, 6).Add<LookAtCamera>(("IsBack", true));
        var mover = Kit.Obj("MoveModel").At(0, 0, 10);
        // MoveModel is handed its child Mover's transform as moveObj and 1 as TargetPos.
        mover.Add<MoveModel>(("moveObj", Kit.Obj("Mover", mover.transform).transform), ("TargetPos", 1f));
        var fireworks = Kit.Obj("Fireworks").At(0, 1, 10);
        var spark = Kit.Obj("Spark", fireworks.transform);
        spark.Add<ParticleSystem>().startSize = 0.5f;
        spark.Add<ParticleSystemRenderer>(("lengthScale", 2f), ("velocityScale", 1f));
        Kit.Obj("Smoke", fireworks.transform).Add<ParticleSystem>();
        // ScaleParticles sits on the parent of both particle systems, Spark and Smoke, with a
        // scale size of 2.
        fireworks.Add<ScaleParticles>(("_scaleSize", 2f));

        var canvas = Kit.Canvas("Canvas");
        var shotImage = Pic("ShotImage", canvas, 150, 1000);
        var test06Image = Pic("Test06Image", canvas, 300, 1000);
        var test111Image = Pic("Test111Image", canvas, 450, 1000);
        // Set here rather than when Test111 was added, because its picture only exists once the
        // canvas is built.
        Kit.Set(test111, ("imge", test111Image));
        // Starts inactive; it becomes MySelfDemoText's img below.
        var videoImage = Kit.UI("VideoImage", canvas, 150, 850, 100, 100, active: false).Add<RawImage>();
        var testVideoImage = Kit.UI("TestVideoImage", canvas, 300, 850, 100, 100).Add<RawImage>();

        // The scripts' objects.
        var tex = new Texture2D(4, 4) { name = "dddd" };
        // Test06 receives the session from the AR device object, a new empty ArGenerators object,
        // the 4 by 4 texture named dddd and its own picture on the canvas.
        Kit.Obj("Test06").Add<Test06>(("session", session), ("ArGenerators", Kit.Obj("ArGenerators")), ("dddd", tex), ("ima", test06Image));
        var testVideo = Kit.Obj("TestVideoPlayer");
        testVideo.Add<VideoPlayer>();
        testVideo.Add<TestVideoPlayer>(("img", testVideoImage));
        var shot = Kit.Obj("ShotVideo").Add<ShotVideo>();
        // Sits at the bottom centre; holding it past its hold time calls
        // RecordCtrl.Instance.StartRecording, and the RecordCtrl made on the next line gets the
        // button as rButton.
        var recordButton = Kit.Image("RecordButton", canvas, 540, 100, 150, 150).gameObject.Add<RecordButton>();
        Kit.Obj("RecordCtrl").Add<RecordCtrl>(("rButton", recordButton));
        var demo = Kit.Obj("MySelfDemo");
        var demoVideo = demo.Add<VideoPlayer>();
        // MySelfDemoText gets the VideoPlayer on its own object, the inactive VideoImage and a
        // ShareREC component on a separate object; the Rec buttons below call its methods.
        var demoText = demo.Add<MySelfDemoText>(("player", demoVideo), ("img", videoImage), ("rec", Kit.Obj("ShareREC").Add<ShareREC>()));

        // Small UI components.
        var hint = Kit.UI("SearchingForPlane", canvas, 400, 1300, 600, 200);
        // The background, hand and text are placed inside the 600 by 200 hint area and handed to
        // UI_SearchingForPlane as bg, hand and text.
        hint.Add<UI_SearchingForPlane>(("bg", Pic("SearchingBg", hint.transform, 300, 100, 200)), ("hand", Pic("Hand", hint.transform, 200, 100, 80)),
            ("text", Kit.Text("SearchingText", hint.transform, 300, 30, 500, 60)));
        var juhua = Pic("Juhua", canvas, 600, 850, 80).gameObject.Add<Juhua>();
        Pic("MoveImage", canvas, 100, 700, 80).gameObject.Add<MoveImage>();
        var manual = Kit.UI("OperationManual", canvas, 540, 960, 1080, 1920);
        // The manual area is 1080 by 1920 and gets its 900-square panel's RectTransform as
        // myPanel.
        manual.Add<UI_OperationManual>(("myPanel", Pic("ManualPanel", manual.transform, 540, 960, 900).rectTransform));

        // The joystick carries ETCJoystick, TestPlayerMove driving the player controller, and
        // JoystickExtend with an arrow picture at the pad's middle, (150, 150) of 300.
        var stick = Kit.Image("Joystick", canvas, 200, 300, 300, 300).gameObject;
        stick.Add<ETCJoystick>();
        stick.Add<TestPlayerMove>(("player", player));
        stick.Add<JoystickExtend>(("ima", Pic("Arrow", stick.transform, 150, 150, 120).transform));

        var picker = Kit.Image("ColorPicker", canvas, 540, 330, 256, 256);
        // The handle starts at the middle of the 256-square picker.
        var circle = Kit.Image("ColorHandle", picker.transform, 128, 128, 20, 20).gameObject.Add<ColorCircle>();
        // The palette's owner script is not among the app's files; its part: it shows the picked place.
        var colorPos = Kit.Text("ColorPos", canvas, 540, 500, 300, 50);
        // Each position the handle reports through getPos is written into the ColorPos text.
        circle.getPos += p => colorPos.text = p.ToString();

        // The help prompt: three pages under the scroll rect's root, last/next/close buttons and paging dots.
        var prompt = Kit.Image("PromptPanel", canvas, 330, 1000, 600, 400, active: false).gameObject;
        // Pages is 1800 wide, three 600-wide slots, placed at x 900; page i sits at 300 + 600 × i,
        // so the page centres are 300, 900 and 1500.
        var pages = Kit.UI("Pages", prompt.transform, 900, 200, 1800, 400);
        for (int i = 0; i < 3; i++)
        {
            var page = Pic("Page" + (i + 1), pages.transform, 300 + 600 * i, 200, 400);
            // Each page shows its number, 1 to 3.
            Kit.Text("PageText" + (i + 1), page.transform, 200, 200, 300, 60, "第" + (i + 1) + "页");
        }
        var dot = Kit.Image("Dot", canvas, 0, 0, 20, 20).gameObject;
        // Made an asset so the paging panel can take the dot as its pagingPrefab, with white as
        // the active colour and gray as the inactive one.
        Engine.MakeAsset(dot);
        var pagings = Kit.UI("Pagings", prompt.transform, 300, 30, 200, 30).Add<UI_PagingsPanel>(("pagingPrefab", dot),
            ("ActiveColor", Color.white), ("unActiveColor", Color.gray));
        var close = Kit.Button("PromptClose", prompt.transform, 550, 350, 100, 80);
        // The scroll rect moves the Pages content sideways only, since vertical scrolling is off.
        prompt.Add<ScrollRect>(("m_Content", pages.transform), ("m_Vertical", false));
        // The Last button starts inactive while Next is active, and the close button is the same
        // one the prompt panel below receives.
        var srect = prompt.Add<mirovio_SRect>(("AutoInit", true), ("pagingsPanel", pagings), ("root", pages.transform),
            ("btn_Last", Kit.Button("PromptLast", prompt.transform, 100, 50, 150, 80, active: false)),
            ("btn_Next", Kit.Button("PromptNext", prompt.transform, 500, 50, 150, 80)), ("btn_Close", close));
        var help = prompt.Add<UI_PromptPanel>(("btn_close", close), ("pagingsPanel", pagings), ("srect", srect));

        // The buttons.
        Btn("BtnTest", canvas).gameObject.Add<Btn_Test>(("ima", shotImage));
        Btn("ShotScreen", canvas, shot, "ShotScreen");
        // The recording argument is a test folder under the app's persistent data path.
        Btn("ShotRecord", canvas, shot, "Record", Application.persistentDataPath + "/test/");
        // ToGray takes its argument as a string, "1" here and "0" on the next button.
        Btn("GrayFade", canvas, gray, "ToGray", "1");
        Btn("GrayNow", canvas, gray, "ToGray", "0");
        Btn("GrayExit", canvas, gray, "ExitGrayModel");
        // set_enabled is the name of the enabled property's setter, so these two buttons switch
        // Test111 with "true" and "false".
        Btn("Test111On", canvas, test111, "set_enabled", "true");
        Btn("Test111Off", canvas, test111, "set_enabled", "false");
        Btn("Test04States", canvas, test04, "Test");
        // set_IsScanPlane is likewise the setter of the controller's IsScanPlane property.
        Btn("ScanPlaneOn", canvas, scan, "set_IsScanPlane", "true");
        Btn("ScanPlaneOff", canvas, scan, "set_IsScanPlane", "false");
        Btn("HelpButton", canvas, help, "OnEnter");
        Btn("Dance", canvas, dancer, "RandomDance");
        Btn("RobotWave", canvas, robot, "PlayOneClip", "wave");
        Btn("YanWuFly", canvas, yanwu, "PlayOneClip", "fly");
        Btn("JuhuaStop", canvas, juhua, "Stop");
        Btn("RecStart", canvas, demoText, "OnBtnStart");
        var pause = Btn("RecPause", canvas, demoText, "OnBtnPauseOrResume");
        // The pause button's child text, first reading 暂停, is handed to MySelfDemoText as its text
        // field.
        Kit.Set(demoText, ("text", Kit.Text("RecPauseText", pause.transform, 100, 50, 200, 100, "暂停")));
        Btn("RecStop", canvas, demoText, "OnBtnStop");
        // RecPlay calls the method named test, and RecPlayStop calls StopVideo.
        Btn("RecPlay", canvas, demoText, "test");
        Btn("RecPlayStop", canvas, demoText, "StopVideo");
    }
}
