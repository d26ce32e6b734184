// Photo and video from the record button, the preview and share panels.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RecordTests
{
    // The debug log as one text (TestUI splits long lines).
    static string Log(Runner r)
    {
        // Runs a fresh screen dump so the text reflects the log as it is now.
        r.Execute("screen");
        // Labels are joined without separators, so a line the overlay split matches again as one
        // piece.
        return string.Concat(r.Screen().Where(l => l.StartsWith("label: ")).Select(l => l.Substring(7)));
    }
    static string Data => Application.persistentDataPath;
    /// <summary>
    /// Takes the first object of that name in Engine.Objects, and throws if there is none.
    /// </summary>
    static T Panel<T>(string name) where T : Component => Engine.Objects.First(g => g.name == name).GetComponent<T>();

    [Fact]
    public void ShortPressesTakeScreenPhotosUnderTheirOwnNames()
    {
        var r = ScanGamesTests.Placed();
        // Two 0.2 s holds, 0.3 s apart, count as short presses and take two separate photos.
        r.Run("hold 540 200 0.2", "wait 0.3", "hold 540 200 0.2");
        string[] photos = Directory.GetFiles(Data, "mirovio*.png");
        Assert.Equal(2, photos.Length);
        string log = Log(r);
        foreach (string photo in photos)
        {
            // Each name is "mirovio", 13 digits and ".png". Each picture is the full 1080 by 1920
            // screen.
            Assert.Matches(@"/mirovio\d{13}\.png$", photo);
            var tex = new Texture2D(2, 2);
            Assert.True(tex.LoadImage(File.ReadAllBytes(photo)));
            Assert.Equal((1080, 1920), (tex.width, tex.height));
            // Every photo's path reaches the host after the RESULT_PIC prefix.
            Assert.Contains("UnityLog:通知安卓拍照/录像了:RESULT_PIC" + photo, log);
        }
    }

    [Fact]
    public void LongPressRecordsAVideoAndAsksForTheMicrophoneAgainAfterARefusal()
    {
        var r = ScanGamesTests.Placed();
        Directory.CreateDirectory(Data + "/TempVideo");
        // With 9.mp4 already present, the next video takes number 10, not a number based on the
        // file count.
        File.WriteAllText(Data + "/TempVideo/9.mp4", "older");
        // A one-second hold records a video instead of a photo, and the first recording asks the
        // host about the microphone.
        r.Run("hold 540 200 1");
        string log = Log(r);
        Assert.Contains("找安卓检查麦克风权限", log);
        Assert.Contains("RESULT_VIDEO" + Data + "/TempVideo/10.mp4", log);
        Assert.Empty(Directory.GetFiles(Data, "mirovio*.png"));
        Assert.Contains("frames", File.ReadAllText(Data + "/TempVideo/10.mp4"));

        // After clearing the log, a second recording skips the check. The host's false answer
        // makes the next recording ask again.
        r.Run("tap 575 1890", "hold 540 200 1");
        log = Log(r);
        Assert.DoesNotContain("检查麦克风权限", log);
        Assert.Contains("RESULT_VIDEO" + Data + "/TempVideo/11.mp4", log);
        r.Run("send SDKManager getAudioPermission false", "tap 575 1890", "hold 540 200 1");
        Assert.Contains("检查麦克风权限", Log(r));
    }

    [Fact]
    public void PreviewShowsThePictureSavesAndReturnsToTheGame()
    {
        var r = ScanGamesTests.Placed();
        // Hides the record UI and stops the music first, so the Return button has something to
        // restore.
        RecordCtrl.Instance.HideUI();
        AudioPlayer.Instance.StopBGM();
        var panel = Panel<UI_ScreenShotPanel>("ScreenShotPanel");
        var picture = new Texture2D(4, 4);
        panel.ShowImage(picture);
        // Save before any result leaves the shown picture untouched, and the record button stays
        // hidden.
        r.Run("click Save", "screen");
        Assert.Same(picture, Panel<RawImage>("Picture").texture);
        Assert.DoesNotContain(r.Screen(), l => l.StartsWith("text RecordButtonText"));
        // A successful save result shows the saved texts and removes the Save button.
        panel.SaveResult(true, "show");
        r.Run("screen");
        Assert.Contains("text SavedText: 已保存", r.Screen());
        Assert.Contains("text SaveTipText: 保存到相册成功", r.Screen());
        Assert.DoesNotContain("button Save", r.Screen());
        // After 4 s the tip text is gone, while the SaveTip image's alpha is 1.
        r.Run("wait 4", "screen");
        Assert.DoesNotContain("text SaveTipText: 保存到相册成功", r.Screen());
        Assert.Equal(1f, Panel<Image>("SaveTip").color.a);

        // Return hides the panel, brings back the record button text and restarts the music.
        r.Run("click Return", "screen");
        Assert.False(panel.gameObject.activeSelf);
        Assert.Contains("text RecordButtonText: 拍照/长按录像", r.Screen());
        Assert.True(ScanGamesTests.Bgm.isPlaying);
        // Showing a new picture resets the saved state: Save is back and 已保存 is gone.
        panel.ShowImage(picture);
        r.Run("screen");
        Assert.Contains("button Save", r.Screen());
        Assert.DoesNotContain("text SavedText: 已保存", r.Screen());
    }

    [Fact]
    public void SharePanelSendsTheChosenTargetOnly()
    {
        var r = ScanGamesTests.Placed();
        var panel = Panel<UI_SharePanel>("SharePanel");
        panel.OnEnter();
        // With no target chosen, Confirm logs an error text and sends no share message.
        r.Run("click ShareConfirm");
        Assert.Contains("出错了哦！", Log(r));
        Assert.DoesNotContain("确认分享了", Log(r));
        // Once WX is chosen, Confirm sends that platform name and closes the panel.
        r.Run("click WX", "click ShareConfirm");
        Assert.Contains("发送消息：确认分享了!平台名：WX", Log(r));
        Assert.False(panel.gameObject.activeSelf);
    }
}
