// The scan-plane game (scene 2) and the scan-image game (scene 3) on the sample config.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScanGamesTests
{
    /// <summary>
    /// The first AudioSource on the AudioPlayer is the one that plays the background music.
    /// </summary>
    public static AudioSource Bgm => AudioPlayer.Instance.GetComponents<AudioSource>()[0];
    static GameObject[] All(string name) => Engine.Objects.Where(g => g.name == name).ToArray();
    /// <summary>
    /// SingleOrDefault gives null when the object is absent and throws if two lines match, so it
    /// also checks for a single instance.
    /// </summary>
    static string Line(Runner r, string obj) => r.Screen().SingleOrDefault(l => l.StartsWith("object " + obj + " ("));
    /// <summary>
    /// The overlay text shown while no image is being tracked.
    /// </summary>
    static bool Overlay(Runner r) => r.Screen().Contains("text FitToScanText: 请将相机对准识别图");

    /// <summary>
    /// Enters scene 2, adds a plane at (0,−1,2), then taps the screen over it to place a model.
    /// </summary>
    static readonly string[] Place = { "send SDKManager sendSceneId 2", "wait 0.5", "plane 0 -1 2", "wait 0.2", "tap 540 600", "wait 0.2", "screen" };
    /// <summary>
    /// Extra lines run before the placement steps, so a test can set up state first.
    /// </summary>
    public static Runner Placed(params string[] before) => TestKit.Start(before.Concat(Place).ToArray());

    [Fact]
    public void ScanPlanePlacesTheFirstModelOnceAndLosingThePlaneRemovesIt()
    {
        var r = Placed();
        Assert.True(Bgm.isPlaying && Bgm.clip.name == "bgm");
        Assert.Equal(new[] { "Bear", "Rabbit" }, GameCtrl_ScanPlane.Instance.MyPrefabs.Keys.OrderBy(k => k));
        // The first model, Bear, takes its 0.5 scale and its Dance flag from the sample config.
        Assert.EndsWith("scale (0.50, 0.50, 0.50) animator Dance=True", Line(r, "Bear(Clone)"));
        var player = All("Bear(Clone)")[0].GetComponent<PlayerController>();
        Assert.Equal((2f, 0.3f), (player.MaxScale, player.MiniScale));
        Assert.True(player.MyAudioPlayer.isPlaying && player.MyAudioPlayer.loop && player.MyAudioPlayer.clip.name == "bear");
        Assert.Contains("text RecordButtonText: 拍照/长按录像", r.Screen());

        // A second tap on the plane must not place another model.
        r.Run("tap 300 500", "wait 0.2");
        Assert.Single(All("Bear(Clone)"));
        // Losing the plane destroys the model and brings back the searching text.
        r.Run("plane lost", "wait 0.2", "screen");
        Assert.Empty(All("Bear(Clone)"));
        Assert.Contains("text SearchingText: 请移动手机寻找平面", r.Screen());
    }

    [Fact]
    public void AnotherModelWithEmptyValuesGetsTheDefaults()
    {
        // showPrompt is sent before placing, so the teach panel appears once the model is down.
        var r = Placed("send SDKManager showPrompt show");
        Assert.Contains("text Teach1Text: 点击录制按钮拍照", r.Screen());
        // Two TeachNext clicks finish the tutorial. ChangeModel picks Rabbit, and losing and
        // regaining the plane clears Bear so the tap places Rabbit.
        r.Run("click TeachNext", "click TeachNext", "send GameCtrl_ScanPlane ChangeModel Rabbit", "plane lost", "plane back", "wait 0.2",
            "tap 540 600", "wait 0.2", "screen");
        Assert.EndsWith("(0.00, -1.00, 4.62) animator Jump=True", Line(r, "Rabbit(Clone)"));
        var player = All("Rabbit(Clone)")[0].GetComponent<PlayerController>();
        // Rabbit's empty config values fall back to scale 1, a maximum of 1.5 and a minimum of
        // 0.2.
        Assert.Equal((1f, 1.5f, 0.2f), (player.transform.localScale.x, player.MaxScale, player.MiniScale));
        Assert.Contains("text RecordButtonText: 拍照/长按录像", r.Screen());
        Assert.DoesNotContain(r.Screen(), l => l.StartsWith("text Teach"));
    }

    [Fact]
    public void ScanningOffBeforeAPlacementHidesTheHintAndOnAgainKeepsOneAnchor()
    {
        // The first four steps stop before the tap, so the put-down hint is still showing.
        var r = TestKit.Start(Place.Take(4).Append("screen").ToArray());
        Assert.Contains("text PutDownHintText: 点击平面放下模型", r.Screen());
        // UnActive before any placement hides the hint. Active again must not add a second anchor.
        ScanPlaneController.Instance.UnActive();
        r.Run("wait 0.2", "screen");
        Assert.DoesNotContain("text PutDownHintText: 点击平面放下模型", r.Screen());
        ScanPlaneController.Instance.Active();
        r.Run("wait 0.2");
        Assert.Single(All("PutDownHintUI"));
    }

    [Fact]
    public void AMissingBundleIsSkippedAndTheNextModelIsTheDefault()
    {
        var r = TestKit.Start();
        // The bundle is deleted before scene 2 loads. Bear is then skipped, and Rabbit, the only
        // model left, is placed.
        File.Delete(Application.persistentDataPath + "/ScanPlane/Bear.lk");
        r.Run(Place);
        Assert.Equal(new[] { "Rabbit" }, GameCtrl_ScanPlane.Instance.MyPrefabs.Keys);
        Assert.EndsWith("animator Jump=True", Line(r, "Rabbit(Clone)"));
    }

    /// <summary>
    /// Each case gives the scene, the config text (null deletes the file) and the dialog's error
    /// text.
    /// </summary>
    [Theory]
    [InlineData(2, null, "配置文件不存在!")]
    [InlineData(2, "{\"ModelInfos\":\"[]\",\"BGMUrl\":\"\"}", "游戏配置解析出错!")]
    [InlineData(2, "{\"ModelInfos\":\"[{\\\"ScanPlane\\\":\\\"false\\\"}]\",\"BGMUrl\":\"\"}", "游戏配置解析出错!")] // no model marked for planes
    [InlineData(3, null, "配置文件不存在!")]
    [InlineData(3, "{\"ModelInfos\":\"\"}", "游戏配置解析出错!")]
    public void MissingOrBrokenConfigShowsTheErrorAndReturnsToMain(int scene, string config, string error)
    {
        var r = TestKit.Start();
        string file = Application.persistentDataPath + "/ScanPlane/config.txt";
        // Both scenes read the same config.txt in the ScanPlane folder.
        if (config == null) File.Delete(file); else File.WriteAllText(file, config);
        r.Run("send SDKManager sendSceneId " + scene, "wait 0.5", "screen");
        Assert.Contains("text Dialog02Text: " + error, r.Screen());
        // The dialog stays up for more than 2 s, and by 3 s in total the app is back in scene 0.
        r.Run("wait 2", "screen");
        Assert.Equal("scene " + scene, r.Screen()[0]);
        r.Run("wait 1", "screen");
        Assert.Equal("scene 0", r.Screen()[0]);
    }

    /// <summary>
    /// Enters scene 3 and runs the given lines, with a screen dump at the end.
    /// </summary>
    static Runner ScanImage(params string[] lines) =>
        TestKit.Start(new[] { "send SDKManager sendSceneId 3", "wait 0.5" }.Concat(lines).Append("screen").ToArray());

    [Fact]
    public void ScanImagePutsTheModelOnItsImageAndALostImageHidesIt()
    {
        var r = ScanImage();
        // Each image added to the database logs its index: 0 for bear.png and 1 for fish.png.
        Assert.True(r.Logged("添加识别图:bear.png  结果:0") && r.Logged("添加识别图:fish.png  结果:1"));
        Assert.True(Overlay(r) && Bgm.isPlaying);
        r.Run("image bear.png", "wait 0.2", "screen");
        Assert.False(Overlay(r));
        // The tracked bear appears at (0,0,1) with scale 0.5 and its Wave flag, and the overlay
        // goes away.
        Assert.Equal("object Bear(Clone) (0.00, 0.00, 1.00) scale (0.50, 0.50, 0.50) animator Wave=True", Line(r, "Bear(Clone)"));
        var sound = All("Bear(Clone)")[0].GetComponent<PlayerController>().MyAudioPlayer;
        Assert.True(sound.isPlaying && sound.loop && sound.clip.name == "bear");

        // A lost image hides the model without destroying it, stops the music and shows the
        // overlay again.
        r.Run("image lost bear.png", "wait 0.2", "screen");
        Assert.True(Overlay(r) && !Bgm.isPlaying);
        var bear = Assert.Single(All("Bear(Clone)"));
        Assert.False(bear.activeInHierarchy);
        // Scanning switched off and on again while the image is lost shows the overlay again
        ScanImageController.Instance.UnActive();
        ScanImageController.Instance.Active();
        r.Run("wait 0.2", "screen");
        Assert.True(Overlay(r));
    }

    [Fact]
    public void SeveralModelImageSpreadsModelsMovingAlongItsAxisUntilStopped()
    {
        // The fish image places three fish. After 5 s each stays within 0.1 of the centre in x and
        // between 0 and 0.2 in z, and no two share an x.
        var r = ScanImage("image fish.png", "wait 5");
        var fish = All("Fish(Clone)");
        Assert.Equal(3, fish.Length);
        foreach (var f in fish)
        {
            var p = f.transform.localPosition;
            Assert.True(Mathf.Abs(p.x) <= 0.1f && p.y == 0 && p.z >= 0 && p.z <= 0.2f && f.transform.localScale.x == 0.2f);
        }
        Assert.Equal(3, fish.Select(f => f.transform.localPosition.x).Distinct().Count());
        Assert.False(Overlay(r));
        // When tracking of the image stops, the fish are destroyed and the overlay returns.
        r.Run("image stopped fish.png", "wait 0.2", "screen");
        Assert.Empty(All("Fish(Clone)"));
        Assert.True(Overlay(r));
    }

    [Fact]
    public void OneVisualizerPerImageUnknownImagesIgnoredAndAutoClear()
    {
        // dog.png is not in the database, so no visualizer is made and the overlay stays.
        var r = ScanImage("image dog.png", "wait 0.2", "screen");
        Assert.True(Overlay(r));
        Assert.Empty(Engine.All<AugmentedImageVisualizer>());
        // Seeing bear.png twice keeps one visualizer. The model is still there 14.2 s after it
        // appeared and gone by 15.2 s, when 自动清理了 is logged.
        r.Run("image bear.png", "wait 0.2", "image bear.png", "wait 14");
        Assert.Single(Engine.All<AugmentedImageVisualizer>());
        Assert.Single(All("Bear(Clone)"));
        r.Run("wait 1", "screen");
        Assert.Empty(All("Bear(Clone)"));
        Assert.True(r.Logged("自动清理了") && Overlay(r));
    }
}
