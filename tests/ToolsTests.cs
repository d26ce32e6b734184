// Scene 9 (Tools): the screenshot tools, the plane surfaces, the small components and the debug
// and demo scripts, used through their buttons, GUI buttons and input.
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolsTests
{
    /// <summary>
    /// Loads scene 9, then runs the given lines.
    /// </summary>
    static Runner Tools(params string[] lines) => TestKit.Start(new[] { "send SDKManager sendSceneId 9", "wait 0.2" }.Concat(lines).ToArray());
    /// <summary>
    /// GameObject.Find sees only active objects, so a hidden object makes this throw.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    static string Data(string file) => Path.Combine(Application.persistentDataPath, file);
    static float Yaw(string name) => GameObject.Find(name).transform.eulerAngles.y;

    [Fact]
    public void ScreenshotButtonAndShotVideoWriteTheirPictures()
    {
        var r = Tools("click BtnTest", "click ShotScreen", "click ShotRecord", "wait 0.1");
        var firstColor = Camera.main.backgroundColor;
        // The background changes 0.1 s into the capture, so the frames after it differ from the
        // first.
        Camera.main.backgroundColor = Color.red;
        r.Run("wait 0.2", "send ShotVideo StopRecord", "wait 0.2");
        var jpg = new Texture2D(2, 2);
        Assert.True(jpg.LoadImage(File.ReadAllBytes(Data("test2.jpg"))));
        Assert.Equal((1080, 1920), (jpg.width, jpg.height));
        Assert.Equal(1080, Find<Image>("ShotImage").sprite.texture.width);
        var shots = Directory.GetFiles(Data("test")).Select(Path.GetFileName).ToList();
        // The test folder holds one file not named CV plus three to six CV frames.
        Assert.Single(shots, f => !f.StartsWith("CV"));
        Assert.InRange(shots.Count(f => f.StartsWith("CV")), 3, 6);
        Assert.True(r.Printed("Fin the work gender texture") && r.Logged("赋值了第一帧图片"));
        Assert.NotNull(RecordCtrl.Instance.FirstFrame);
        // The first frame is kept as it was; the later frames show the new colour.
        var last = new Texture2D(2, 2);
        // A frame name is "CV", a number and a four-character extension, and f[2..^4] takes the
        // number. The sort is numeric, so CV10 comes after CV9.
        last.LoadImage(File.ReadAllBytes(Data("test/" + shots.Where(f => f.StartsWith("CV")).OrderBy(f => int.Parse(f[2..^4])).Last())));
        Assert.Equal(firstColor.r, RecordCtrl.Instance.FirstFrame.GetPixel(0, 0).r, 2);
        Assert.Equal(1, last.GetPixel(0, 0).r, 1);
    }

    [Fact]
    public void EachNewPlaneGetsATriangulatedSurfaceWhilePlaneFindingIsOn()
    {
        // The first plane gets a surface when plane finding goes on. The second plane, added while
        // finding is off, gets none yet.
        var r = Tools("plane 0 0 3", "click ScanPlaneOn", "click ScanPlaneOff", "plane 2 0 3", "wait 0.2");
        var mesh = Engine.Objects.Single(g => g.name == "ARSurface").GetComponent<MeshFilter>().sharedMesh;
        // A quad surface has four vertices and two triangles, which is six indices.
        Assert.Equal((4, 6), (mesh.vertexCount, mesh.triangles.Length));
        // Switching finding on again gives the second plane its surface. Losing the planes
        // disables each renderer instead of destroying the surface.
        r.Run("click ScanPlaneOn", "plane lost", "wait 0.1");
        var surfaces = Engine.Objects.Where(g => g.name == "ARSurface").ToList();
        Assert.Equal(2, surfaces.Count);
        Assert.All(surfaces, s => Assert.False(s.GetComponent<MeshRenderer>().enabled));
        // GameManager.Test is an iterator: its caller walks it.
        GameManager.Instance.Test().Cast<object>().ToList();
        Assert.True(r.Logged("SupportedInstalled"));
    }

    [Fact]
    public void CameraFadesToGrayAndParticlesSpinnerAndMoversRun()
    {
        // Half a second into the fade, the factor lies between 0.45 and 0.7. By 1.1 s it has
        // reached 1.
        var r = Tools("click GrayFade", "wait 0.5");
        var gray = Object.FindObjectOfType<GrayCameraTools>();
        // The private material is read by reflection to check that the shader value follows
        // GrayFactor.
        var material = (Material)typeof(GrayCameraTools).GetField("material", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gray);
        Assert.InRange(gray.GrayFactor, 0.45f, 0.7f);
        Assert.Equal(gray.GrayFactor, material.GetFloat("_GrayFactor"));
        r.Run("wait 0.6");
        Assert.Equal(1, gray.GrayFactor);
        r.Run("click GrayExit", "click GrayNow");
        Assert.Equal(1, material.GetFloat("_GrayFactor"));

        // Spark's start size and length scale are twice 0.5 and twice 2, and Smoke's start size is
        // 2.
        Assert.Equal(0.5f * 2, Find<ParticleSystem>("Spark").startSize, 3);
        Assert.Equal(2 * 2, Find<ParticleSystemRenderer>("Spark").lengthScale, 3);
        Assert.Equal(2, Find<ParticleSystem>("Smoke").startSize, 3);

        // The spinner's z angle is always a whole multiple of 30 degrees.
        Assert.Equal(0, (360 - GameObject.Find("Juhua").transform.eulerAngles.z) % 30, 2);
        float Image() => ((RectTransform)GameObject.Find("MoveImage").transform).anchoredPosition.x;
        float Mover() => GameObject.Find("Mover").transform.localPosition.x;
        float mover = Mover(), image = Image();
        // JuhuaStop freezes the spinner, while Mover keeps moving within x 0 to 1 and MoveImage
        // within 100 to 224.
        r.Run("click JuhuaStop", "wait 0.5");
        float stopped = GameObject.Find("Juhua").transform.eulerAngles.z;
        r.Run("wait 0.5");
        Assert.Equal(stopped, GameObject.Find("Juhua").transform.eulerAngles.z);
        Assert.True(Mover() != mover && Mover() >= 0 && Mover() <= 1);
        Assert.True(Image() != image && Image() >= 100 && Image() <= 224);
    }

    [Fact]
    public void ModelsTurnToOrAwayFromTheCameraAndPlayTheirClips()
    {
        var r = Tools("click Dance", "click RobotWave", "click YanWuFly");
        // The camera is at (0, 1, 0) looking along +z: a model left of it faces back and right (yaw 90..180).
        Assert.InRange(Yaw("Dancer"), 90, 180);
        Assert.Equal(180, Yaw("Robot"), 1);
        // YanWu faces forward and right (yaw 0 to 90), LookAtModel turns toward the camera and
        // LookAwayModel away from it.
        Assert.InRange(Yaw("YanWu"), 0, 90);
        Assert.InRange(Yaw("LookAtModel"), 180, 270);
        Assert.InRange(Yaw("LookAwayModel"), 270, 360);
        Assert.True(Find<Animator>("Robot").GetBool("wave") && Find<Animator>("YanWu").GetBool("fly"));
        Assert.True(r.Printed("播放了动画:wave") && r.Printed("播放了动画:fly"));
        // Only the prefix is checked, since the Dancer's parameter name varies beyond "dance".
        Assert.Contains(Find<Animator>("Dancer").Values.Keys, k => k.StartsWith("dance"));
    }

    [Fact]
    public void JoystickWalksThePlayerWithItsArrowAndColourHandleStaysInItsRect()
    {
        var r = Tools();
        var arrow = GameObject.Find("Joystick").transform.Find("Arrow").gameObject;
        Assert.False(arrow.activeSelf);
        // A touch that begins at (200,300) shows the joystick arrow.
        Input.SetTouches(new Touch { position = new Vector2(200, 300), phase = TouchPhase.Began });
        r.Frame();
        Assert.True(arrow.activeSelf);
        // A 150-pixel drag to the right over 0.5 s points the arrow at 270 degrees and moves the
        // player past x = 1.1. The release hides the arrow and resets the animation to 0.
        r.Execute("drag 200 300 350 300 0.5");
        Assert.Equal(270, arrow.transform.eulerAngles.z, 1);
        Assert.True(GameObject.Find("Player").transform.position.x > 1.1f);
        Assert.False(arrow.activeSelf);
        Assert.Equal(0, Find<Animator>("Player").GetInteger("animation"));

        // The colour handle follows the drag to (188,158). Dragging far outside the rect clamps it
        // to the corner (0,255).
        r.Run("drag 540 330 600 360", "screen");
        Assert.Contains("text ColorPos: (188.00, 158.00)", r.Screen());
        r.Run("drag 600 360 100 900", "screen");
        Assert.Contains("text ColorPos: (0.00, 255.00)", r.Screen());
    }

    [Fact]
    public void PromptPagesGoForwardAndBackAndCloseAndHintsMove()
    {
        // Three pages give three dots. One Next scrolls to 0.5 and turns the middle dot white.
        var r = Tools("click HelpButton", "click PromptNext", "wait 1.5");
        var scroll = Find<ScrollRect>("PromptPanel");
        var dots = GameObject.Find("Pagings").GetComponentsInChildren<Image>();
        Assert.Equal(3, dots.Length);
        Assert.Equal(0.5f, scroll.horizontalNormalizedPosition, 2);
        Assert.Equal(Color.white, dots[1].color);
        // On the last page the Next button is hidden.
        r.Run("click PromptNext", "screen");
        Assert.DoesNotContain("button PromptNext", r.Screen());
        r.Run("click PromptLast", "click PromptLast", "wait 1.5", "screen");
        Assert.Equal(0, scroll.horizontalNormalizedPosition, 2);
        Assert.Equal(Color.white, dots[0].color);
        Assert.Contains("button PromptNext", r.Screen());
        // Closing and reopening starts again on the first page: Next is shown and Last is not.
        r.Run("click PromptNext", "click PromptNext", "click PromptClose", "click HelpButton", "screen");
        Assert.Contains("button PromptNext", r.Screen());
        Assert.DoesNotContain("button PromptLast", r.Screen());
        r.Run("click PromptClose", "screen");
        Assert.DoesNotContain("button PromptClose", r.Screen());

        Assert.Equal(-960, ((RectTransform)GameObject.Find("ManualPanel").transform).anchoredPosition.y);
        Assert.Contains("text SearchingText: 请移动手机寻找平面", r.Screen());
        // After 10 s without a plane, the searching text changes to suggest another scene.
        r.Run("wait 10", "screen");
        Assert.Contains("text SearchingText: 请换个场景试试", r.Screen());
    }

    [Fact]
    public void ModelScriptsFollowGesturesClipsPointerAndLight()
    {
        // Loaded again: the first scene's test03 left the gesture events.
        var r = Tools("send SDKManager sendSceneId 9", "wait 0.2", "tap 207 628", "wait 0.5");
        var model = GameObject.Find("Test03Model");
        // The single tap prints 单击 once and sets the model's animation to 4.
        Assert.Single(r.Output, l => l == "单击");
        Assert.Equal(4, model.GetComponent<Animator>().GetInteger("animation"));
        // Two quick taps make a double tap. The pinch from 150 to 300 scales the model to 3, the
        // twist turns it to yaw 330, and the drag moves it right.
        r.Run("tap 207 628", "tap 207 628", "pinch 150", "pinch 300", "twist 30", "drag 207 628 400 628");
        Assert.True(r.Printed("双击666"));
        Assert.Equal(3, model.transform.localScale.x);
        Assert.Equal(330, model.transform.eulerAngles.y, 1);
        Assert.True(model.transform.position.x > -0.6f);

        r.Run("wait 1");
        var anim = Find<Animation>("Test04Model");
        // After a second, Test04 plays Walk on loop. Its states button switches to state 2 and
        // prints Idle.
        Assert.True(r.Printed("Walk") && anim.IsPlaying("Walk") && anim.wrapMode == WrapMode.Loop);
        r.Run("click Test04States");
        Assert.True(r.Printed("Ani:2") && r.Printed("Idle"));

        int points = Find<LineRenderer>("Line").positionCount;
        r.Run("hold 540 960 0.5");
        // Holding adds one point to the line. The drag then brings the total to 16 more than at
        // the start.
        Assert.Equal(points, Find<LineRenderer>("Line").positionCount - 1);
        r.Run("drag 540 960 540 1200 0.5");
        Assert.Equal(points + 16, Find<LineRenderer>("Line").positionCount);

        var shadow = Find<SkinnedMeshRenderer>("ShadowModel").material;
        // The shadow material gets the plane (0,1,0,−0.03) and the light's forward direction as
        // its projection.
        Assert.Equal(new Vector4(0, 1, 0, -0.03f), shadow.GetVector("_ShadowPlane"));
        Assert.Equal((Vector4)GameObject.Find("Directional Light").transform.forward, shadow.GetVector("_ShadowProjDir"));
        r.Run("click Test111On");
        var earlier = Find<Image>("Test111Image").sprite;
        r.Run("click Test111Off");
        Assert.Equal(Camera.main.backgroundColor.r, Find<Image>("Test111Image").sprite.texture.GetPixel(0, 0).r, 2);
        // Each frame's new sprite replaces the last one, which is destroyed with its texture.
        Assert.True(earlier == null && earlier.texture == null && Find<Image>("Test111Image").sprite != null);
        // "1" is printed exactly twice during this run.
        Assert.Equal(2, r.Output.Count(l => l == "1"));
    }

    [Fact]
    public void GuiButtonsUseTheImageDatabaseTheWebAndTheVideo()
    {
        // These GUI buttons are hit by screen taps, and their results appear as log lines.
        var r = Tools("tap 150 1770", "tap 150 1570", "tap 350 1770", "wait 0.2", "tap 150 1770", "tap 360 1705");
        Assert.True(r.Logged("测试1:0") && r.Logged("难道要成功?") && r.Logged("测试1:2"));
        // The web address can't be reached here: as in the engine, its placeholder picture is added.
        Assert.True(r.Logged("测试2:1"));
        // The lifecycle manager's cached config ends up with the database named mydatabase.
        Assert.Equal("mydatabase", GoogleARCoreInternal.ARCoreAndroidLifecycleManager.Instance.m_CachedConfig.AugmentedImageDatabase.name);
        Assert.True(Find<UnityEngine.Video.VideoPlayer>("TestVideoPlayer").isPlaying && r.Logged("播放：3"));

        // With testVideo.mp4 deleted, pressing play again prints a VideoPlayer error.
        File.Delete(Data("testVideo.mp4"));
        r.Run("tap 360 1705");
        Assert.Contains(r.Output, l => l.StartsWith("error: VideoPlayer cannot play"));
    }

    [Fact]
    public void DemoRecordsPausesResumesStopsPlaysAndEscapeQuits()
    {
        // Pause turns the label to 继续, and a second press turns it back to 暂停.
        var r = Tools("click RecStart", "wait 0.5", "click RecPause", "wait 0.5", "screen");
        Assert.Contains("text RecPauseText: 继续", r.Screen());
        r.Run("click RecPause", "wait 0.5", "click RecStop", "click RecPlay", "screen");
        Assert.Contains("text RecPauseText: 暂停", r.Screen());
        var video = Directory.GetFiles(Data("TempVideo")).Single();
        // The recorded file's text includes its duration, which is 1.13 s for these waits.
        Assert.Contains("1.13 s", File.ReadAllText(video));
        Assert.True(r.Logged("开始播放！" + video) && Find<UnityEngine.Video.VideoPlayer>("MySelfDemo").isPlaying);
        r.Run("click RecPlayStop");
        Assert.False(Find<UnityEngine.Video.VideoPlayer>("MySelfDemo").isPlaying);
        Assert.False(r.Quit);
        // Escape quits the app, which the runner's Quit flag shows.
        r.Run("key Escape");
        Assert.True(r.Quit);
    }
}
