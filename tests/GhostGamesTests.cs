// The ghost games, shooting (scene 4, bat) and catching (scene 5, zhuagui).
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GhostGamesTests
{
    /// <summary>
    /// Prints at most two decimals with a dot, so commands read the same under any culture: 12.5
    /// gives "12.5" and 3 gives "3".
    /// </summary>
    static string N(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
    static void Tap(Runner r, Vector3 world)
    {
        // Projects the world point to screen pixels for a tap.
        var s = Camera.main.WorldToScreenPoint(world);
        r.Run("tap " + N(s.x) + " " + N(s.y));
    }
    // Turns the camera at the origin towards a point (the Runner's `camera X Y Z YAW PITCH`); the point is then at the centre.
    static void Aim(Runner r, Vector3 p, float turn = 0) => r.Run("camera 0 0 0 " + N(Mathf.Atan2(p.x, p.z) * Mathf.Rad2Deg + turn) + " "
        + N(-Mathf.Atan2(p.y, new Vector2(p.x, p.z).magnitude) * Mathf.Rad2Deg));
    /// <summary>
    /// The tests use source 0 for background music, source 1 for tap sounds and source 2 for the
    /// end-of-game sound.
    /// </summary>
    static AudioSource[] Sources => AudioPlayer.Instance.GetComponents<AudioSource>();
    static GameCtrl_Shoot Shoot => Engine.All<GameCtrl_Shoot>().Single();
    /// <summary>
    /// Paths are built with "/" under persistent data.
    /// </summary>
    static string Data(string file) => Application.persistentDataPath + "/" + file;

    // Scene 4 on the sample bat config with the given values changed (Operation's keys inside its JSON text).
    static Runner Bat(params (string key, string value)[] set)
    {
        // Starts with no commands, so the config can be edited before scene 4 reads it.
        var r = TestKit.Start();
        var cfg = JsonNode.Parse(File.ReadAllText(Data("bat/config.txt")));
        // Operation is JSON text stored inside a string field, so it is parsed a second time.
        var op = JsonNode.Parse((string)cfg["Operation"]);
        // A key already present in Operation is set there; any other key is set on the top level.
        // All values are written as strings.
        foreach (var (k, v) in set) (op[k] != null ? op : cfg)[k] = v;
        // Operation is written back as a string, so the file keeps its nested-text form.
        cfg["Operation"] = op.ToJsonString();
        File.WriteAllText(Data("bat/config.txt"), cfg.ToJsonString());
        r.Run("send SDKManager sendSceneId 4", "wait 0.5");
        return r;
    }

    [Fact]
    public void ShootingGhostsScoresEndsRestartsAndExits()
    {
        var r = TestKit.Start("send SDKManager sendSceneId 4", "wait 0.5", "screen");
        var game = Shoot;
        var player = AudioPlayer.Instance;
        // The background clip is longer than a second and playing.
        Assert.True(Sources[0].isPlaying && Sources[0].clip.length > 1); // bgm.mp3
        Assert.True(player.OnTap != null && player.OnGameSuccess != null && player.OnGameFail != null);
        // After 0.5 s of a 30 s game the timer shows 29.
        Assert.Contains("text TimeText: 29", r.Screen());
        Assert.Contains("text TipText: 点击幽灵把它打跑!", r.Screen());
        // The tip panel's colour is saved so the next check can see that it changes.
        var tip = GameObject.Find("TipPanel").GetComponent<Image>().color;
        var ghosts = Engine.All<Monster>().ToList();
        Assert.Equal(3, ghosts.Count);
        // All three ghosts start between 1 and 3 along z.
        Assert.All(ghosts, g => Assert.InRange(g.transform.position.z, 1, 3));
        var first = ghosts[0].transform.position;
        r.Run("wait 1", "screen");
        Assert.Contains("text TimeText: 28", r.Screen());
        Assert.NotEqual(tip, GameObject.Find("TipPanel").GetComponent<Image>().color);
        // Ghosts move on their own.
        Assert.NotEqual(first, ghosts[0].transform.position);

        Tap(r, ghosts[0].transform.position);
        // A tap on a ghost plays the tap clip on the second source.
        Assert.True(Sources[1].isPlaying && Sources[1].clip == player.OnTap);
        foreach (var g in ghosts)
            for (int i = 0; i < 20 && g.isAlive; i++) { r.Run("wait 0.5"); Tap(r, g.transform.position); } // a tap sound lasts 0.5 s
        r.Run("screen");
        // Three kills end the game at a score of 3.
        Assert.Equal(3, game.Score);
        Assert.Contains("text ScoreText: 得分: 3", r.Screen());
        // Either end text is accepted, since winning follows the 60 percent success chance.
        bool won = r.Screen().Contains("text GameOverText: 恭喜你, 获得奖励!");
        Assert.True(won || r.Screen().Contains("text GameOverText: 很遗憾, 没有中奖"));
        // The clip on the third source matches the result text.
        Assert.Equal(won ? player.OnGameSuccess : player.OnGameFail, Sources[2].clip);
        Assert.True(Sources[2].isPlaying);
        // No ghosts remain after the game ends.
        Assert.Empty(Engine.All<Monster>());

        // Restart resets the score, the timer and the three ghosts.
        r.Run("wait 1.5", "click RestartButton", "screen");
        Assert.Equal(0, game.Score);
        Assert.Contains("text TimeText: 29", r.Screen());
        Assert.DoesNotContain(r.Screen(), l => l.StartsWith("text GameOverText"));
        Assert.Equal(3, Engine.All<Monster>().Count());
        // a restart 2.1 s into a 3 s tip: the first tip's close does not hide the new one
        r.Run("key W", "wait 2", "click RestartButton", "wait 1.2", "screen");
        Assert.Contains("text TipText: 点击幽灵把它打跑!", r.Screen());
        r.Run("key W", "wait 0.5", "click ExitButton", "wait 0.2", "screen");
        Assert.Equal("scene 0", r.Screen()[0]);
        // Leaving the scene stops the background music.
        Assert.False(Sources[0].isPlaying);
        // ReturnButton also goes back to scene 0.
        r.Run("send SDKManager sendSceneId 4", "wait 0.5", "click ReturnButton", "wait 0.2", "screen");
        Assert.Equal("scene 0", r.Screen()[0]);
    }

    [Fact]
    public void GhostScoresOnlyWhenKilledWhileAliveAndDodgesByChance()
    {
        // Dodge -1 means a tap is never dodged, and Count 1 spawns one ghost.
        var r = Bat(("Count", "1"), ("Dodge", "-1"));
        var ghost = Engine.All<Monster>().Single();
        Tap(r, ghost.transform.position);
        // The first tap does not kill it.
        Assert.True(ghost.isAlive);
        Assert.Equal(0, Shoot.Score);
        Tap(r, ghost.transform.position);
        Assert.False(ghost.isAlive);
        // The second tap kills it and switches the animator to Die.
        Assert.Equal("Die", ghost.GetComponent<Animator>().CurrentState);
        Tap(r, ghost.transform.position);
        // A tap on the dying ghost adds nothing, so the score stays 1.
        Assert.Equal(1, Shoot.Score);
        r.Run("wait 1");
        // One second after dying, the ghost is deactivated.
        Assert.False(ghost.gameObject.activeSelf);

        // Dodge 100 makes every tap miss, so five taps leave it alive and unscored.
        r = Bat(("Count", "1"), ("Dodge", "100"));
        ghost = Engine.All<Monster>().Single();
        for (int i = 0; i < 5; i++) Tap(r, ghost.transform.position);
        Assert.True(ghost.isAlive);
        Assert.Equal(0, Shoot.Score);
    }

    [Fact]
    public void GameEndsAtFinishTimesOrWhenTheClockReachesZero()
    {
        // One kill finishes the game, and a 100 percent chance makes it a win.
        var r = Bat(("Count", "1"), ("Dodge", "-1"), ("Life", "5"), ("FinishTimes", "1"), ("SuccessProbability", "100"));
        Tap(r, Engine.All<Monster>().Single().transform.position);
        r.Run("screen");
        Assert.Contains("text GameOverText: 恭喜你, 获得奖励!", r.Screen());
        Assert.Equal(AudioPlayer.Instance.OnGameSuccess, Sources[2].clip);

        // With a 2 s game, the extra second after loading runs the clock out.
        r = Bat(("PlayTime", "2"));
        r.Run("wait 1", "screen");
        Assert.Contains("text GameOverText: 时间到了!", r.Screen());
        Assert.Contains("text TimeText: 0", r.Screen());
        Assert.Empty(Engine.All<Monster>());
        r.Run("wait 2", "screen");
        // The timer stays at 0 once it has stopped.
        Assert.Contains("text TimeText: 0", r.Screen());
    }

    [Fact]
    public void GameConfigConvertsItsStringsAndPicksTheSoundTypeByTheLastLetter()
    {
        var r = TestKit.Start();
        string dir = Data("bat/");
        // JsonUtility fills the DTO, and GameConfig turns its string fields into typed values.
        var dto = JsonUtility.FromJson<DTO_GameConfig>(File.ReadAllText(dir + "config.txt"));
        var c = new GameConfig(dto, dir);
        // These are the sample file's values for play time, count, interval, finish times and
        // success chance.
        Assert.Equal((30, 3, 5f, 3, 60), (c.PlayTime, c.Count, c.Interval, c.FinishTimes, c.SuccessProbability));
        var op = c.Operation;
        Assert.Equal(("Ghost.lk", 10, 0.1f, 20), (op.ModelName, op.Life, op.Speed, op.Dodge));
        Assert.Equal((new Vector3(1, 0, 1), Vector3.one * 0.5f), (op.AxisDelta, op.SizeScale));
        // The audio clips are loaded after a frame passes.
        r.Run("wait 0.1");
        Assert.Equal(1.04f, c.BGM.length, 2); // 40 MP3 frames of 1152 samples at 44.1 kHz
        Assert.Equal(0.5f, c.TapSound.length, 2);

        // An MP3 under a .wav name is loaded as WAV because of its last letter, and the load
        // fails.
        File.Copy(dir + "bgm.mp3", dir + "mp3.wav");
        // An empty Operation string leaves Operation null.
        dto.Operation = "";
        dto.BGM = "mp3.wav";
        c = new GameConfig(dto, dir);
        r.Run("wait 0.1");
        Assert.Null(c.Operation);
        Assert.Null(c.BGM);
        Assert.True(r.Printed("error: Cannot create FMOD::Sound instance for clip \"file://" + dir + "mp3.wav\""));
    }

    [Fact]
    public void CatchingGhostsShowsTheirInfoAndBringsTheNextInTurn()
    {
        var r = TestKit.Start("send SDKManager sendSceneId 5", "wait 0.5");
        var game = Engine.All<GameCtrl_Zhuagui>().Single();
        // The background music plays at volume 0.05.
        Assert.Equal(0.05f, Sources[0].volume);
        Assert.True(Sources[0].isPlaying);
        Assert.Equal(3, game.OhMyGui.Count);
        // Ghosts come one at a time in list order and wrap back to the first.
        foreach (var name in new[] { "Gui1", "Gui2", "Gui3", "Gui1" })
        {
            var gui = Engine.All<FengDu_Gui>().Single();
            // The ghost-to-camera direction is flattened to the ground plane.
            Vector3 p = gui.transform.position, toCamera = -p;
            toCamera.y = 0;
            Assert.Equal(name, gui.name);
            // |x| and |z| fall between 1 and 3, and the height is fixed at -0.6.
            Assert.True(Mathf.Abs(p.x) >= 1 && Mathf.Abs(p.x) <= 3 && Mathf.Abs(p.z) >= 1 && Mathf.Abs(p.z) <= 3 && p.y == -0.6f);
            // A dot product above 0.999 means the ghost faces the camera within about 2.6 degrees.
            Assert.True(Vector3.Dot(gui.transform.forward, toCamera.normalized) > 0.999f);
            // Centres the ghost, so a tap at the screen centre hits it.
            Aim(r, p);
            r.Run("tap 540 960", "screen");
            // The shown text is looked up by the ghost's Id.
            var info = game.MyModelInfos[gui.Id];
            Assert.Contains("text TitleText: " + info.Title, r.Screen());
            Assert.Contains("text InfoText: " + info.Info, r.Screen());
            var sound = gui.GetComponent<AudioSource>();
            // The playing clip's name is the info's sound file name without ".wav".
            Assert.True(sound.isPlaying && sound.clip.name == info.MyBGMUrl.Replace(".wav", ""));
            if (name == "Gui1") Aim(r, p, 180); // the ghost leaves the view: its panel hides
            else r.Run("tap 10 10"); // a tap on nothing hides the panel
            r.Run("screen");
            Assert.DoesNotContain(r.Screen(), l => l.StartsWith("text TitleText"));
            // Six seconds later the ghost is gone, and the next appears within the following 5 s.
            r.Run("wait 6");
            Assert.Empty(Engine.All<FengDu_Gui>());
            r.Run("wait 5");
        }
    }

    [Fact]
    public void RandomPlacesKeepAtLeastOneFromTheCentre()
    {
        TestKit.Start("send SDKManager sendSceneId 5", "wait 0.5");
        // The private method is called by reflection with 3, -3 and 1.
        var get = typeof(GameCtrl_Zhuagui).GetMethod("GetRandomFloat", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        var values = Enumerable.Range(0, 500).Select(_ => (float)get.Invoke(Engine.All<GameCtrl_Zhuagui>().Single(), new object[] { 3f, -3f, 1f })).ToList();
        // Over 500 draws, every value keeps a magnitude between 1 and 3, and both signs appear.
        Assert.All(values, v => Assert.InRange(Mathf.Abs(v), 1, 3));
        Assert.Contains(values, v => v < 0);
        Assert.Contains(values, v => v > 0);
    }

    [Theory]
    [InlineData(4, "bat/config.txt", null, "配置文件不存在!")]
    [InlineData(5, "zhuagui/config.txt", null, "配置文件不存在!")]
    [InlineData(4, "bat/config.txt", "", "游戏配置解析出错!")]
    [InlineData(5, "zhuagui/config.txt", "{\"BGMUrl\":\"\",\"ModelInfos\":\"[]\"}", "游戏配置解析出错!")]
    public void ConfigErrorsShowTheDialogAndReturnToMain(int scene, string file, string text, string error)
    {
        var r = TestKit.Start();
        // A null text deletes the config; any other text replaces its contents.
        if (text == null) File.Delete(Data(file));
        else File.WriteAllText(Data(file), text);
        // The error dialog is still on screen 2.5 s after loading, and 0.6 s later the game is
        // back in scene 0.
        r.Run("send SDKManager sendSceneId " + scene, "wait 2.5", "screen");
        Assert.Equal("scene " + scene, r.Screen()[0]);
        Assert.Contains("text Dialog02Text: " + error, r.Screen());
        r.Run("wait 0.6", "screen");
        Assert.Equal("scene 0", r.Screen()[0]);
    }
}
