// Scene 1 (ARMain): the model browser, downloading and selecting models, placing and handling them on a
// plane, favourites, the tutorials.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GoogleARCore;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts a run through TestKit, drives it with script lines such as click, drag, tap and
/// wait, then checks results through Engine objects, the screen dump and private fields of
/// GameCtrl_ARMain.
/// </summary>
public class ARMainTests
{
    /// <summary>
    /// Sends scene id 1 and waits 0.2 before the caller's lines, so each test using this starts in
    /// the ARMain scene with its first frames already run.
    /// </summary>
    static Runner Launch(params string[] lines) =>
        TestKit.Start(new[] { "send SDKManager sendSceneId 1", "wait 0.2" }.Concat(lines).ToArray());

    /// <summary>
    /// First throws when no object has that name, and GetComponent may still give null, so a
    /// renamed object fails the test at this lookup.
    /// </summary>
    static T Get<T>(string name) => Engine.Objects.First(g => g.name == name).GetComponent<T>();
    /// <summary>
    /// True only while an object of that name is active in the hierarchy, so a hidden parent also
    /// makes it false.
    /// </summary>
    static bool Shown(string name) => Engine.Objects.Any(g => g.name == name && g.activeInHierarchy);
    static GameCtrl_ARMain Ctrl => GameCtrl_ARMain.Instance;
    /// <summary>
    /// Reads the private myModels dictionary by reflection; if that field is renamed, GetField
    /// returns null and the call fails with a NullReferenceException.
    /// </summary>
    static Dictionary<string, ARModelInfo_server> Models() => (Dictionary<string, ARModelInfo_server>)typeof(GameCtrl_ARMain)
        .GetField("myModels", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Ctrl);
    static Image[] Dots() => Get<Transform>("Pagings").GetComponentsInChildren<Image>();
    /// <summary>
    /// 0 means the first page is at the view's left edge and 1 the last page, as the stub
    /// ScrollRect defines it.
    /// </summary>
    static float Scroll => Get<ScrollRect>("IconsPanel").horizontalNormalizedPosition;
    // An icon shows its download marker: the line after its button in `screen`.
    static bool Marked(string[] screen, string id) => screen[System.Array.IndexOf(screen, "button " + id) + 1] == "text Download: 下载";

    /// <summary>
    /// Builds a JSON array of n models with ids "1" to "n" and names "M1" to "Mn", all with the
    /// same sUrl; List(2) gives two objects with mId "1" and "2". The doubled braces are literal
    /// braces in the interpolated string.
    /// </summary>
    static string List(int n, string sUrl = "") => "[" + string.Join(",", Enumerable.Range(1, n).Select(i =>
        $"{{\"mId\":\"{i}\",\"mPName\":\"M{i}\",\"sUrl\":\"{sUrl}\",\"mPath\":\"\",\"collect\":\"\"}}")) + "]";

    [Fact]
    public void CategoriesListTheirModelsAsPagedIconsAndADragTurnsThePage()
    {
        var r = Launch("screen");
        Assert.Contains("button 动物", r.Screen());
        Assert.Contains("button 恐龙", r.Screen());
        r.Run("click 动物", "wait 0.5", "screen");
        var s = r.Screen();
        // All twelve ids from 101 to 112 must appear as buttons.
        Assert.Equal(12, Enumerable.Range(101, 12).Count(id => s.Contains("button " + id)));
        // Models 101 and 103 are already on the device in this data, so they carry no download
        // marker, while 104 and 112 do.
        Assert.False(Marked(s, "101") || Marked(s, "103"));
        Assert.True(Marked(s, "104") && Marked(s, "112"));
        // Twelve icons make two pages, and the dot of the current page is white.
        Assert.Equal(2, Dots().Length);
        Assert.Equal(Color.white, Dots()[0].color);
        Assert.NotNull(Get<Image>("101").sprite);

        // A 700-pixel drag to the left turns to the last page: the scroll ends near 1 and the
        // second dot becomes the white one.
        r.Run("drag 900 350 200 350", "wait 2");
        Assert.InRange(Scroll, 0.98f, 1.02f);
        Assert.Equal(new[] { Color.gray, Color.white }, Dots().Select(d => d.color));
        r.Run("drag 200 350 900 350", "wait 2");
        Assert.InRange(Scroll, -0.02f, 0.02f);

        // A thumbnail that fails to load (no network here) is neither shown nor cached for the next list.
        string list = List(1, "http://x/1.png");
        // The same list is sent twice, so the second pass would reuse any cached thumbnail for id
        // 1.
        r.Run($"send SDKManager sendModelsInfo {list}", "wait 0.2", $"send SDKManager sendModelsInfo {list}", "wait 0.2");
        Assert.Null(Get<Image>("1").sprite);
    }

    [Fact]
    public void PagesRoundUpAndAShortDragSnapsToTheNextStop()
    {
        // Twenty-three models round up to three pages.
        var r = Launch($"send SDKManager sendModelsInfo {List(23)}");
        Assert.Equal(3, Dots().Length);
        // With three pages the stops are 0, 0.5 and 1, so even a 100-pixel drag snaps to the
        // middle stop.
        r.Run("drag 600 350 500 350", "wait 2");
        Assert.InRange(Scroll, 0.48f, 0.52f);
        Assert.Equal(Color.white, Dots()[1].color);
        // A new list of three models fits on one page, so the drag that follows leaves the scroll
        // at 0.
        r.Run($"send SDKManager sendModelsInfo {List(3)}", "drag 600 350 200 350", "wait 2");
        Assert.Single(Dots());
        Assert.InRange(Scroll, -0.02f, 0.02f);
    }

    [Fact]
    public void UnreadableCategoriesShowTheTypeErrorDialog()
    {
        // Starts with no lines so the scene 1 builder can be replaced before the scene id is sent;
        // the replacement builds the scene and then sets String_ModelType to an empty JSON array.
        var r = TestKit.Start();
        UnityEngine.SceneManagement.SceneManager.BuildList[1] = () =>
        {
            Scene1ARMain.Build();
            Kit.Set(GameObject.Find("GameCtrl").GetComponent<GameCtrl_ARMain>(), ("String_ModelType", "[]"));
        };
        r.Run("send SDKManager sendSceneId 1", "wait 0.2", "screen");
        Assert.Contains("text Dialog02Text: 类型数据错误!", r.Screen());
        // No category button may appear once the category data is rejected.
        Assert.DoesNotContain(r.Screen(), l => l == "button 动物");
    }

    [Fact]
    public void DownloadingAModelSpinsItsIconThenLoadsAndSelectsIt()
    {
        // Model 104 is not on the device, so clicking it starts a download: the icon shows the
        // spinning label, its marker goes away and nothing is selected yet.
        var r = Launch("click 动物", "wait 0.5", "click 104", "wait 0.2", "screen");
        Assert.Contains("text Label: 下载中", r.Screen());
        Assert.False(Marked(r.Screen(), "104"));
        Assert.Null(Ctrl.CurrentSelectModel);

        // The completion message carries the id and the folder the model was saved to.
        r.Run("send SDKManager downloadComplete 104,/sdcard/lk/Duck/", "wait 0.2", "screen");
        Assert.DoesNotContain("text Label: 下载中", r.Screen());
        Assert.Equal("104", Ctrl.CurrentSelectModel.name);
        Assert.False(Shown("IconsPanel"));
        Assert.True(Shown("ARGenerators"));
        Assert.True(Models()["104"].isDownLoad);
        Assert.True(r.Logged("赋值了CurrentSelectModel=104"));
        // The category opened again shows the downloaded model without the marker.
        r.Run("click 动物", "wait 0.5", "screen");
        Assert.False(Marked(r.Screen(), "104"));
    }

    [Fact]
    public void AFailedDownloadShowsTheMarkerAgainAndAnUnknownIdTheDialog()
    {
        // A "false" in place of the path reports a failed download.
        var r = Launch("click 动物", "wait 0.5", "click 105", "wait 0.2", "send SDKManager downloadComplete 105,false", "screen");
        Assert.DoesNotContain("text Label: 下载中", r.Screen());
        Assert.True(Marked(r.Screen(), "105"));
        Assert.False(Models()["105"].isDownLoad);
        Assert.Null(Ctrl.CurrentSelectModel);
        // An id missing from the list gets a dialog that names that id.
        r.Run("send SDKManager downloadComplete 999,/x/", "screen");
        Assert.Contains("text Dialog02Text: 模型不存在!ID为:999", r.Screen());
    }

    [Fact]
    public void AModelOnTheDeviceIsSelectedAtOnceAndItsBundleLoadedOnce()
    {
        var r = Launch("click 动物", "wait 0.5");
        // Two fingers click the icon in the same frame: its bundle is loaded twice and the first load's prefab kept.
        var p = Get<RectTransform>("101").ScreenRect().center;
        // One frame in which both touches begin and then one in which both end, at the centre of
        // icon 101.
        foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Ended })
        {
            Input.SetTouches(new Touch { position = p, phase = phase }, new Touch { fingerId = 1, position = p, phase = phase });
            r.Frame();
        }
        var prefab = Ctrl.CurrentSelectModel;
        Assert.Equal("101", prefab.name);
        Assert.False(Shown("IconsPanel"));
        // The bundle file is deleted before the second click, so getting the same prefab object
        // back shows that the first load is reused and the file is not read again.
        File.Delete(Path.Combine(Application.persistentDataPath, "Bear", "Bear.lk"));
        r.Run("click 动物", "wait 0.5", "click 101", "wait 0.2");
        Assert.Same(prefab, Ctrl.CurrentSelectModel);
        // No line of the run's output may start with "error:".
        Assert.DoesNotContain(r.Output, l => l.StartsWith("error:"));
    }

    [Fact]
    public void ModelFlagsComeFromTheFirstListAndStayWhenItComesAgain()
    {
        var r = Launch("click 动物", "wait 0.5");
        var m = Models();
        // These flags come from the list the scene loads at start: 101 is downloaded and
        // collected, 104 is not downloaded and 102 is not collected.
        Assert.True(m["101"].isDownLoad && m["101"].isCollected);
        Assert.True(!m["104"].isDownLoad && !m["102"].isCollected);
        // A second list gives 101 an empty path and collect "false", yet both flags must keep
        // their first values and the model must still be selectable.
        r.Run("send SDKManager sendModelsInfo [{\"mId\":\"101\",\"mPName\":\"Bear\",\"sUrl\":\"\",\"mPath\":\"\",\"collect\":\"false\"}]",
            "wait 0.1", "click 101", "wait 0.2");
        Assert.True(Models()["101"].isDownLoad && Models()["101"].isCollected);
        Assert.Equal("101", Ctrl.CurrentSelectModel.name);
    }

    [Fact]
    public void WithThePromptTeachingPanelBShowsAndScanningWaitsForTheFirstIconClick()
    {
        // showPrompt is sent before the scene id, so the prompt is already set when the scene
        // starts; a plane is reported, yet scanning must wait for the first icon click.
        var r = TestKit.Start("send SDKManager showPrompt show", "send SDKManager sendSceneId 1", "wait 0.2", "click 动物", "wait 0.5", "plane 0 -1 2.5", "wait 0.2", "screen");
        Assert.Contains(r.Screen(), l => l.StartsWith("text TeachBText"));
        Assert.DoesNotContain(r.Screen(), l => l.StartsWith("text SearchingText"));
        Assert.False(Shown("ARSurface"));
        r.Run("click 104", "wait 0.2", "screen");
        Assert.DoesNotContain(r.Screen(), l => l.StartsWith("text TeachBText"));
        Assert.True(Shown("ARSurface"));
    }

    [Fact]
    public void WithoutThePromptScanningStartsAtOnce()
    {
        var r = Launch("screen");
        Assert.Contains("text SearchingText: 请移动手机寻找平面", r.Screen());
        // Reads the ARCore session's config, which must ask for horizontal planes only.
        Assert.Equal(DetectedPlaneFindingMode.Horizontal, ScanPlaneController.Instance.GetComponent<ARCoreSession>().SessionConfig.PlaneFindingMode);
    }

    // Selects the model id from the list and taps the floor at screen x (the plane at y -1, 2.5 m ahead).
    static string[] Place(string id, int x) => new[] { "click 动物", "wait 0.5", "click " + id, "wait 0.2", $"tap {x} 300", "wait 0.5" };
    /// <summary>
    /// Reports a plane at y -1, 2.5 m ahead, and waits before the caller's lines, so taps on it can
    /// place models.
    /// </summary>
    static Runner OnPlane(params string[] lines) => Launch(new[] { "plane 0 -1 2.5", "wait 0.2" }.Concat(lines).ToArray());
    /// <summary>
    /// Placed models carry the Player tag.
    /// </summary>
    static GameObject[] Placed => GameObject.FindGameObjectsWithTag("Player");
    static GameObject Model(string id) => Placed.First(g => g.name == id);
    /// <summary>
    /// Projects the centre of the model's collider to the screen and rounds it to whole pixels for
    /// a tap line.
    /// </summary>
    static string Tap(string id)
    {
        var p = Camera.main.WorldToScreenPoint(Model(id).GetComponent<Collider>().bounds.center);
        return $"tap {p.x:0} {p.y:0}";
    }

    [Fact]
    public void ATapOnTheTrackedPlanePlacesTheSelectedModelFacingTheCamera()
    {
        var r = Launch("click 动物", "wait 0.5", "click 101", "wait 0.2", "screen");
        // Before any plane is reported the searching text is shown, even with a model selected.
        Assert.Contains("text SearchingText: 请移动手机寻找平面", r.Screen());
        r.Run("plane 0 -1 2.5", "wait 0.2", "screen");
        Assert.DoesNotContain(r.Screen(), l => l.StartsWith("text SearchingText"));
        Assert.Contains("text OperationTipsText: 点击平面放置模型", r.Screen());

        r.Run("tap 540 300", "wait 0.1");
        var m = Model("101");
        // The model must carry a PlayerController and hang under an object with an Anchor.
        Assert.True(m.GetComponent<PlayerController>() != null && m.transform.parent.GetComponent<Anchor>() != null);
        // Tolerance accepts up to 0.01 of distance, so the model stands on the plane close to the
        // tapped point.
        Assert.Equal(new Vector3(0, -1, 2.52f), m.transform.position, new Tolerance());
        // A forward z of -1 means the model faces back along -z, which is a yaw of 180 degrees.
        Assert.Equal(-1, m.transform.forward.z, 3);
        Assert.True(r.Logged("UnityLog:实例化了模型:101"));
        var sound = m.GetComponent<AudioSource>();
        Assert.True(sound.isPlaying && sound.clip.length == 0.5f);
        Assert.False(Shown("ARGenerators") || Shown("OperationTips"));
        // The selection is cleared once the model is placed, which is why the tap that follows
        // places nothing.
        Assert.Null(Ctrl.CurrentSelectModel);

        r.Run("tap 700 300", "wait 0.5");
        Assert.Single(Placed);
        // Losing the plane hides the placed model, and getting it back shows the model again.
        r.Run("plane lost", "wait 0.2");
        Assert.False(m.activeInHierarchy);
        r.Run("plane back", "wait 0.2");
        Assert.True(m.activeInHierarchy);
    }

    [Fact]
    public void TapsWithNothingSelectedOverUIOrOnThePlanesBackPlaceNothing()
    {
        // The first tap comes before any model is selected, the tap at y 800 lands on the
        // interface, and the camera is then moved so that the last tap hits the plane from behind.
        var r = OnPlane("tap 540 300", "wait 0.5", "click 动物", "wait 0.5", "click 101", "wait 0.2", "tap 200 800", "wait 0.5",
            "camera 0 -2 0 0 -30", "tap 540 1200", "wait 0.5");
        Assert.Empty(Placed);
        Assert.True(r.Logged("Hit at back of the current DetectedPlane"));
        // Nothing was placed, so model 101 stays selected.
        Assert.Equal("101", Ctrl.CurrentSelectModel.name);
    }

    [Fact]
    public void LosingThePlaneAndGettingItBackAreReportedOncePerLoss()
    {
        var r = OnPlane();
        int lost = 0, back = 0;
        // The handlers are added after the plane is found, so only the lost, back, lost sequence
        // below is counted.
        ScanPlaneController.Instance.OnLostPlane += () => lost++;
        ScanPlaneController.Instance.OnPlaneRecover += () => back++;
        r.Run("plane lost", "wait 1", "plane back", "wait 1", "plane lost", "wait 0.5");
        Assert.Equal((2, 1), (lost, back));
    }

    [Fact]
    public void PlacedModelsAreChosenScaledTurnedDraggedWalkedAndDeleted()
    {
        // 101 is placed at x 540 and then 102 at x 900, so the last placed model is the current
        // player.
        var r = OnPlane(Place("101", 540).Concat(Place("102", 900)).ToArray());
        Assert.Equal("102", Ctrl.CurrentPlayer.name);
        // Tapping 101 makes it current, so the pinch and twist act on 101 only.
        r.Run(Tap("101"), "wait 0.5", "pinch 50", "twist 30");
        Transform a = Model("101").transform, b = Model("102").transform;
        Assert.Equal("101", Ctrl.CurrentPlayer.name);
        // A pinch of 50 takes the scale from 1 to 1.5, while 102 keeps a scale of 1.
        Assert.Equal(1.5f, a.localScale.x, 3);
        Assert.Equal(1f, b.localScale.x);
        // The model starts at a yaw of 180, so a 30-degree twist leaves it at 150.
        Assert.Equal(150, a.eulerAngles.y, 1);
        r.Run("drag 540 465 700 465");
        // Dragging moves the model along x and keeps it on the plane at y -1.
        Assert.True(a.position.x > 0.3f && a.position.y == -1);

        float x = a.position.x;
        // The touch is held still for 30 frames: it begins in the first frame and stays stationary
        // after that.
        Input.SetTouches(new Touch { position = new Vector2(260, 800), phase = TouchPhase.Began });
        for (int i = 0; i < 30; i++) { r.Frame(); Input.SetTouches(new Touch { position = new Vector2(260, 800), phase = TouchPhase.Stationary }); }
        Assert.Equal(2, a.GetComponent<Animator>().GetInteger("animation"));
        // The held touch must have moved the model about 0.75 along x, checked to one decimal.
        Assert.Equal(x + 0.75f, a.position.x, 1);
        // After 20 more seconds the animation parameter is back to 0, and 0.6 seconds later it is
        // 5.
        r.Run("wait 20");
        Assert.Equal(0, a.GetComponent<Animator>().GetInteger("animation"));
        r.Run("wait 0.6");
        Assert.Equal(5, a.GetComponent<Animator>().GetInteger("animation"));

        // Two quick taps on the same placed model ask whether to delete it.
        r.Run(Tap("101"), Tap("101"), "wait 0.5", "screen");
        Assert.Contains("text Dialog01Text: 确定删除这个模型?", r.Screen());
        // Cancel keeps the model; the second double tap followed by confirm removes 101 and leaves
        // 102.
        r.Run("click Dialog01Cancel", Tap("101"), Tap("101"), "wait 0.5", "click Dialog01Confirm", "wait 0.1");
        Assert.Equal("102", Placed.Single().name);
        // The clear button removes every placed model.
        r.Run("click ClearButton", "wait 0.1");
        Assert.Empty(Placed);
        // A confirm callback that shows the panel again leaves the follow-up shown.
        ExceptionLog.Instance.ShowDialogPanel(false, "确定删除这个模型?", () => ExceptionLog.Instance.Log("删除失败"));
        r.Run("click Dialog01Confirm", "wait 0.1", "screen");
        Assert.Contains("text Dialog02Text: 删除失败", r.Screen());
    }

    [Fact]
    public void PinchingIsClampedFromHalfToThreeTimes()
    {
        var r = OnPlane(Place("101", 540));
        var t = Model("101").transform;
        r.Run("pinch 500");
        // A pinch of 500 is clamped to the largest scale, 3.
        Assert.Equal(3f, t.localScale.x);
        // Two pinches of -150 go below the limit and are clamped to 0.5.
        r.Run("pinch -150", "pinch -150");
        Assert.Equal(0.5f, t.localScale.x);
    }

    [Fact]
    public void CollectButtonsFlipTheFavouriteAndTheFavouritesListFollows()
    {
        var r = OnPlane(Place("102", 540).Concat(new[] { "screen" }).ToArray());
        Assert.Contains("button Btn_UnC", r.Screen());
        r.Run("click CollectListButton", "wait 0.2", "screen");
        // The favourites list is open and does not yet hold 102.
        Assert.True(Shown("IconsPanel") && !r.Screen().Contains("button 102"));
        r.Run("click Btn_UnC", "wait 0.2", "screen");
        // The log must report the collect result for 102, and the model's flag must be set.
        Assert.True(r.Logged("收藏操作结果:102,true") && Models()["102"].isCollected);
        Assert.Contains("button Btn_Collect", r.Screen());
        Assert.Contains("button 102", r.Screen());
        r.Run("click Btn_Collect", "wait 0.2", "screen");
        Assert.False(Models()["102"].isCollected);
        Assert.DoesNotContain("button 102", r.Screen());
        // Collecting 102 again after the category has been reopened must add it to the list only
        // once.
        r.Run("click 动物", "wait 0.2", "click Btn_UnC", "wait 0.2", "screen");
        Assert.Single(r.Screen(), l => l.Contains("添加了102"));
    }

    [Fact]
    public void CollectIsSentOnlyOnAChangeAndTheFavouritesListHoldsAModelOnce()
    {
        var r = OnPlane(Place("102", 540));
        // 102 is not collected, so asking to uncollect it changes nothing and nothing is sent.
        Ctrl.OnCollectClick(false);
        Assert.False(r.Logged("收藏操作结果"));
        // The favourites list first receives 102 from the host, and then the collect button adds
        // it again.
        r.Run("click CollectListButton", "wait 0.2",
            "send SDKManager sendCollectModelsInfo [{\"mId\":\"102\",\"mPName\":\"Cat\",\"sUrl\":\"\",\"mPath\":\"/x/\",\"collect\":\"true\"}]",
            "click Btn_UnC", "wait 0.2", "screen");
        Assert.True(Models()["102"].isCollected);
        // Exactly one screen line may be the button for 102.
        Assert.Single(r.Screen(), "button 102");
    }

    [Fact]
    public void WithThePromptTeachingPanelAStepsThroughItsPagesAfterTheFirstPlacement()
    {
        var r = TestKit.Start(new[] { "send SDKManager showPrompt show", "send SDKManager sendSceneId 1", "wait 0.2", "plane 0 -1 2.5" }
            .Concat(Place("101", 540)).ToArray());
        var panel = Get<UI_TeachPanelTypeA>("TeachPanelA");
        bool over = false;
        // The flag is set when OnTeachOver fires, after the last page.
        panel.OnTeachOver += () => over = true;
        Assert.True(Shown("Step1"));
        // The first two Next clicks move from Step1 to Step3, hiding each earlier step.
        r.Run("click NextButton", "wait 0.5", "click NextButton", "wait 0.5");
        Assert.True(Shown("Step3") && !Shown("Step2"));
        r.Run("click NextButton", "wait 0.5");
        Assert.True(over && !Shown("TeachPanelA"));
    }

    /// <summary>
    /// Compares positions within 0.01 of distance so placement checks can allow small float errors.
    /// </summary>
    class Tolerance : IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 a, Vector3 b) => (a - b).magnitude < 0.01f;
        /// <summary>
        /// Every vector gets the same hash, because vectors that are equal within the tolerance
        /// must never hash differently.
        /// </summary>
        public int GetHashCode(Vector3 v) => 0;
    }
}
