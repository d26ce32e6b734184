// Jobs 4-9: scene 1 (ARMain): the model browser, downloading and selecting models, the tutorials.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GoogleARCore;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ARMainTests
{
    static Runner Launch(params string[] lines) =>
        TestKit.Start(new[] { "send SDKManager sendSceneId 1", "wait 0.2" }.Concat(lines).ToArray());

    static T Get<T>(string name) => Engine.Objects.First(g => g.name == name).GetComponent<T>();
    static bool Shown(string name) => Engine.Objects.Any(g => g.name == name && g.activeInHierarchy);
    static GameCtrl_ARMain Ctrl => GameCtrl_ARMain.Instance;
    static Dictionary<string, ARModelInfo_server> Models() => (Dictionary<string, ARModelInfo_server>)typeof(GameCtrl_ARMain)
        .GetField("myModels", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Ctrl);
    static Image[] Dots() => Get<Transform>("Pagings").GetComponentsInChildren<Image>();
    static float Scroll => Get<ScrollRect>("IconsPanel").horizontalNormalizedPosition;
    // An icon shows its download marker: the line after its button in `screen`.
    static bool Marked(string[] screen, string id) => screen[System.Array.IndexOf(screen, "button " + id) + 1] == "text Download: 下载";

    static string List(int n) => "[" + string.Join(",", Enumerable.Range(1, n).Select(i =>
        $"{{\"mId\":\"{i}\",\"mPName\":\"M{i}\",\"sUrl\":\"\",\"mPath\":\"\",\"collect\":\"\"}}")) + "]";

    [Fact]
    public void CategoriesListTheirModelsAsPagedIconsAndADragTurnsThePage()
    {
        var r = Launch("screen");
        Assert.Contains("button 动物", r.Screen());
        Assert.Contains("button 恐龙", r.Screen());
        r.Run("click 动物", "wait 0.5", "screen");
        var s = r.Screen();
        Assert.Equal(12, Enumerable.Range(101, 12).Count(id => s.Contains("button " + id)));
        Assert.False(Marked(s, "101") || Marked(s, "103"));
        Assert.True(Marked(s, "104") && Marked(s, "112"));
        Assert.Equal(2, Dots().Length);
        Assert.Equal(Color.white, Dots()[0].color);
        Assert.NotNull(Get<Image>("101").sprite);

        r.Run("drag 900 350 200 350", "wait 2");
        Assert.InRange(Scroll, 0.98f, 1.02f);
        Assert.Equal(new[] { Color.gray, Color.white }, Dots().Select(d => d.color));
        r.Run("drag 200 350 900 350", "wait 2");
        Assert.InRange(Scroll, -0.02f, 0.02f);
    }

    [Fact]
    public void PagesRoundUpAndAShortDragSnapsToTheNextStop()
    {
        var r = Launch($"send SDKManager sendModelsInfo {List(23)}");
        Assert.Equal(3, Dots().Length);
        r.Run("drag 600 350 500 350", "wait 2");
        Assert.InRange(Scroll, 0.48f, 0.52f);
        Assert.Equal(Color.white, Dots()[1].color);
        r.Run($"send SDKManager sendModelsInfo {List(3)}", "drag 600 350 200 350", "wait 2");
        Assert.Single(Dots());
        Assert.InRange(Scroll, -0.02f, 0.02f);
    }

    [Fact]
    public void UnreadableCategoriesShowTheTypeErrorDialog()
    {
        var r = TestKit.Start();
        UnityEngine.SceneManagement.SceneManager.BuildList[1] = () =>
        {
            Scene1ARMain.Build();
            Kit.Set(GameObject.Find("GameCtrl").GetComponent<GameCtrl_ARMain>(), ("String_ModelType", "[]"));
        };
        r.Run("send SDKManager sendSceneId 1", "wait 0.2", "screen");
        Assert.Contains("text Dialog02Text: 类型数据错误!", r.Screen());
        Assert.DoesNotContain(r.Screen(), l => l == "button 动物");
    }

    [Fact]
    public void DownloadingAModelSpinsItsIconThenLoadsAndSelectsIt()
    {
        var r = Launch("click 动物", "wait 0.5", "click 104", "wait 0.2", "screen");
        Assert.Contains("text Label: 下载中", r.Screen());
        Assert.False(Marked(r.Screen(), "104"));
        Assert.Null(Ctrl.CurrentSelectModel);

        r.Run("send SDKManager downloadComplete 104,/sdcard/lk/Duck/", "wait 0.2", "screen");
        Assert.DoesNotContain("text Label: 下载中", r.Screen());
        Assert.Equal("104", Ctrl.CurrentSelectModel.name);
        Assert.False(Shown("IconsPanel"));
        Assert.True(Shown("ARGenerators"));
        Assert.True(Models()["104"].isDownLoad);
        Assert.True(r.Logged("赋值了CurrentSelectModel=104"));
    }

    [Fact]
    public void AFailedDownloadShowsTheMarkerAgainAndAnUnknownIdTheDialog()
    {
        var r = Launch("click 动物", "wait 0.5", "click 105", "wait 0.2", "send SDKManager downloadComplete 105,false", "screen");
        Assert.DoesNotContain("text Label: 下载中", r.Screen());
        Assert.True(Marked(r.Screen(), "105"));
        Assert.False(Models()["105"].isDownLoad);
        Assert.Null(Ctrl.CurrentSelectModel);
        r.Run("send SDKManager downloadComplete 999,/x/", "screen");
        Assert.Contains("text Dialog02Text: 模型不存在!ID为:999", r.Screen());
    }

    [Fact]
    public void AModelOnTheDeviceIsSelectedAtOnceAndItsBundleLoadedOnce()
    {
        var r = Launch("click 动物", "wait 0.5", "click 101", "wait 0.2");
        var prefab = Ctrl.CurrentSelectModel;
        Assert.Equal("101", prefab.name);
        Assert.False(Shown("IconsPanel"));
        File.Delete(Path.Combine(Application.persistentDataPath, "Bear", "Bear.lk"));
        r.Run("click 动物", "wait 0.5", "click 101", "wait 0.2");
        Assert.Same(prefab, Ctrl.CurrentSelectModel);
        Assert.DoesNotContain(r.Output, l => l.StartsWith("error:"));
    }

    [Fact]
    public void ModelFlagsComeFromTheFirstListAndStayWhenItComesAgain()
    {
        var r = Launch("click 动物", "wait 0.5");
        var m = Models();
        Assert.True(m["101"].isDownLoad && m["101"].isCollected);
        Assert.True(!m["104"].isDownLoad && !m["102"].isCollected);
        r.Run("send SDKManager sendModelsInfo [{\"mId\":\"101\",\"mPName\":\"Bear\",\"sUrl\":\"\",\"mPath\":\"\",\"collect\":\"false\"}]",
            "wait 0.1", "click 101", "wait 0.2");
        Assert.True(Models()["101"].isDownLoad && Models()["101"].isCollected);
        Assert.Equal("101", Ctrl.CurrentSelectModel.name);
    }

    [Fact]
    public void WithThePromptTeachingPanelBShowsAndScanningWaitsForTheFirstIconClick()
    {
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
        Assert.Equal(DetectedPlaneFindingMode.Horizontal, ScanPlaneController.Instance.GetComponent<ARCoreSession>().SessionConfig.PlaneFindingMode);
    }
}
