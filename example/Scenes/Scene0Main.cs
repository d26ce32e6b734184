// Scene 0, Main: the launcher (an id field and a start button) and the managers that the app keeps
// across scene loads: GameManager (with the debug overlay TestUI), SDKManager (the host's messages),
// ExceptionLog with its dialog panel, AudioPlayer with its sources (music, two effects).
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.UI;

public static class Scene0Main
{
    public static void Build()
    {
        Kit.MainCamera();
        Kit.Obj("GameManager").Add<GameManager>(("ToEldeTix", false), ("DevelopBuild", true)).gameObject.Add<TestUI>();
        Kit.Obj("SDKManager").Add<SDKManager>();
        var audio = Kit.Obj("AudioPlayer");
        audio.Add<AudioSource>();
        audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioSource>(); // a second effect source: a game's end sound plays while its tap sound still does
        audio.Add<AudioPlayer>();

        var log = Kit.Obj("ExceptionLog");
        var dialogCanvas = Kit.Canvas("DialogCanvas", log.transform, 10);
        var panel = Kit.UI("DialogPanel", dialogCanvas, 540, 960, 1080, 1920, active: false);
        var d1 = Kit.Image("Dialog01", panel.transform, 540, 960, 800, 500);
        var d2 = Kit.Image("Dialog02", panel.transform, 540, 960, 800, 500);
        panel.Add<UI_DialogPanel>(
            ("dialog01", d1), ("dialog02", d2),
            ("tex01", Kit.Text("Dialog01Text", d1.transform, 400, 320, 700, 200)),
            ("tex02", Kit.Text("Dialog02Text", d2.transform, 400, 320, 700, 200)),
            ("d01_confirm", Kit.Button("Dialog01Confirm", d1.transform, 250, 100)),
            ("d01_cancel", Kit.Button("Dialog01Cancel", d1.transform, 550, 100)),
            ("d02_confirm", Kit.Button("Dialog02Confirm", d2.transform, 400, 100)));
        log.Add<ExceptionLog>(("dialogPanel", panel.GetComponent<UI_DialogPanel>()));

        Kit.Obj("EasyTouch").Add<EasyTouch>();
        Kit.EventSystem();
        var canvas = Kit.Canvas("Canvas");
        var input = Kit.UI("SceneIdInput", canvas, 540, 1000, 600, 100);
        input.Add<Image>();
        Kit.Obj("GameStart").Add<Test_GameStart>(
            ("input", input.Add<InputField>()),
            ("btn", Kit.Button("StartButton", canvas, 540, 850, 300, 100)));
    }
}
