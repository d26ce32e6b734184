// Scene 0, the launcher, the host's messages and the debug log overlay.
using System.Linq;
using UnityEngine;
using Xunit;

public class MainSceneTests
{
    /// <summary>
    /// The " (" after the name matches the object line format, so names that share a prefix are not
    /// counted together.
    /// </summary>
    static int Count(string[] screen, string line) => screen.Count(l => l.StartsWith(line + " ("));

    [Fact]
    public void LauncherAndHostLaunchScenesById()
    {
        // A typed id plus a click on the launcher loads that scene, and the wait lets the load
        // finish.
        var r = TestKit.Start("type SceneIdInput 3", "click StartButton", "wait 0.2", "screen");
        Assert.Equal("scene 3", r.Screen()[0]);
        // The host's sendSceneId message takes the same path as the launcher.
        r.Run("send SDKManager sendSceneId 9", "wait 0.2", "screen");
        Assert.Equal("scene 9", r.Screen()[0]);
    }

    [Fact]
    public void IdPastTheSceneCountReturnsToMainWithEachKeptManagerOnce()
    {
        // Ids 10 and 42 are both past the scene count, and each sends the app back to scene 0
        // after scene 2 has been visited.
        var r = TestKit.Start("send SDKManager sendSceneId 2", "wait 0.2", "send SDKManager sendSceneId 10", "wait 0.2",
            "send SDKManager sendSceneId 42", "wait 0.2", "screen");
        var screen = r.Screen();
        Assert.Equal("scene 0", screen[0]);
        Assert.True(r.Logged("UnityLog:返回了!"));
        // Each manager kept across scene loads must appear exactly once, with no duplicates after
        // the round trips.
        foreach (var manager in new[] { "GameManager", "SDKManager", "AudioPlayer", "ExceptionLog" })
            Assert.Equal(1, Count(screen, "object " + manager));
        Assert.Contains("button StartButton", screen);
    }

    [Fact]
    public void EmptyIdPrintsItsExceptionAndTheAppGoesOn()
    {
        // With the id field empty, the parse fails and prints a FormatException, and the app keeps
        // running.
        var r = TestKit.Start("click StartButton", "wait 0.2");
        Assert.Contains(r.Output, l => l.StartsWith("error: FormatException"));
        r.Run("send SDKManager sendSceneId 1", "wait 0.2", "screen");
        Assert.Equal("scene 1", r.Screen()[0]);
    }

    [Fact]
    public void HostMessagesReachTheirHandlers()
    {
        // showPrompt "show" sets ShotTeachPanel, and "no" clears it again.
        var r = TestKit.Start("send SDKManager showPrompt show");
        Assert.True(GameManager.Instance.ShotTeachPanel);
        r.Run("send SDKManager showPrompt no", "send SDKManager getAudioPermission true",
            "send SDKManager savePhotoResult success", "send SDKManager saveVideoResult success", "send SDKManager openVideo a.mp4");
        Assert.False(GameManager.Instance.ShotTeachPanel);
        Assert.True(r.Logged("麦克风权限true") && r.Logged("保存照片的结果:success") && r.Logged("保存视频的结果:success") && r.Logged("openVideo:a.mp4"));
        Assert.DoesNotContain(r.Output, l => l.StartsWith("error:"));
    }

    [Fact]
    public void CallsOutAnswerLocallyOutsideTheHost()
    {
        var r = TestKit.Start();
        var sdk = SDKManager.Instance;
        string data = Application.persistentDataPath;
        // Outside the host, the permission check answers true, and the paths are built on
        // persistentDataPath.
        Assert.True(sdk.CheckPermission());
        Assert.Equal(data + "/Test.png", sdk.GenerateFilename());
        Assert.Equal(data + "/test/", sdk.GetVideoFilename());
        sdk.MakeVideo();
        sdk.SaveVideo("v.mp4");
        sdk.SavePhoto("p.png", "show");
        // The openVideo log line is longer than 50 characters, so the overlay shows its text from
        // the 50th character on as a separate label.
        Assert.True(r.Logged("openVideo:") && r.Output.Contains("label: " + ("收到消息：openVideo:" + data + "/testVideo.mp4").Substring(50)));
        Assert.True(r.Logged("保存视频的结果:success"));
        Assert.True(r.Logged("保存照片的结果:success,show"));
    }

    [Fact]
    public void OverlayRepeatsSplitsClearsAndHides()
    {
        // Two identical prompts, then one whose 60-character argument makes the log line long
        // enough to be split.
        var r = TestKit.Start("send SDKManager showPrompt x", "send SDKManager showPrompt x",
            "send SDKManager showPrompt " + new string('y', 60), "screen");
        var labels = r.Screen().Where(l => l.StartsWith("label: ")).Select(l => l.Substring(7)).ToList();
        // The repeat is not logged again: " +1" is added to the log after the first one's line.
        Assert.Single(labels, l => l.Contains("显示操作提示:x"));
        string longLine = "UnityLog:收到安卓的消息显示操作提示:" + new string('y', 60);
        // The long line's first 50 characters share a label with the " +1", and the rest forms a
        // label of its own.
        Assert.Contains(" +1" + longLine.Substring(0, 50), labels);
        Assert.Contains(longLine.Substring(50), labels);

        // The tap hits the 清空Log button, after which the only label left is the button's own.
        r.Run("tap 575 1890", "screen");
        Assert.Equal(new[] { "label: 清空Log" }, r.Screen().Where(l => l.StartsWith("label: ")));
        // switchTestLog hide removes every label from the screen.
        r.Run("send SDKManager switchTestLog hide", "screen");
        Assert.DoesNotContain(r.Screen(), l => l.StartsWith("label: "));
    }
}
