// Stacking cubes (scene 6) and basketball (scene 7).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CubeBasketballTests
{
    /// <summary>
    /// GameObject.Find returns null for a name that is missing or inactive, so reading .transform
    /// then throws, and the test fails at that line.
    /// </summary>
    static Transform T(string name) => GameObject.Find(name).transform;
    /// <summary>
    /// Passes when the two points are less than eps apart (0.01 by default), and the failure
    /// message prints both vectors.
    /// </summary>
    static void Near(Vector3 want, Vector3 got, float eps = 0.01f) => Assert.True((want - got).magnitude < eps, $"{want} vs {got}");
    /// <summary>
    /// Every cube run switches to scene 6 and waits 0.2 s before the caller's lines, which then run
    /// in order.
    /// </summary>
    static Runner Cube(params string[] lines) =>
        TestKit.Start(new[] { "send SDKManager sendSceneId 6", "wait 0.2" }.Concat(lines).ToArray());

    [Fact]
    public void StackTheCubes()
    {
        // The camera sits at the origin with yaw 20 and pitch 30, and the detected plane lies 1.2
        // below it.
        var r = Cube("camera 0 0 0 20 30", "plane 0 -1.2 1.5");
        // Rotating forward by pitch 30 and yaw 20 gives the direction of the camera's centre ray.
        var f = Quaternion.Euler(30, 20, 0) * Vector3.forward;
        // Scaling the ray by 1.2 / -f.y brings its y down to -1.2. With f.y = -0.5 the factor is
        // 2.4, which gives x ≈ 0.71 and z ≈ 1.95.
        Near(f * (1.2f / -f.y), T("Ground").position);
        Near(T("Ground").position, T("CubeRoot").position);
        // The stack turns to the camera's yaw of 20, compared to one decimal place.
        Assert.Equal(20, T("CubeRoot").eulerAngles.y, 1);
        // Once the stack is placed, the scanning helpers are gone.
        Assert.Null(GameObject.Find("ARGenerators"));
        Assert.Null(GameObject.Find("SearchingForPlane"));

        // Space and the tap make two drops, which score 2.
        r.Run("key Space", "wait 0.5", "tap 540 900", "wait 0.5", "screen");
        Assert.Contains("text Score: 得分: 2", r.Screen());
        // After 3.5 s the slider has moved past the stack, so this drop misses and the game ends.
        // The score text then reads 0.
        r.Run("wait 3.5", "tap 540 900", "wait 0.5", "screen");
        Assert.Contains("text GameOverText: GAME OVER", r.Screen());
        Assert.Contains("text Score: 得分: 0", r.Screen());
        // Restart removes the stacked blocks and the game-over panel.
        r.Run("click Btn_Restart", "wait 0.2");
        Assert.Null(GameObject.Find("topCube"));
        Assert.Null(GameObject.Find("GameOverPanel"));
        // A single drop after restart scores 1, so the count starts again from zero.
        r.Run("tap 540 900", "wait 0.5", "screen");
        Assert.Contains("text Score: 得分: 1", r.Screen());
        r.Run("click Btn_Return", "wait 0.2", "screen");
        // The first screen line names the loaded scene.
        Assert.Equal("scene 0", r.Screen()[0]);

        // a plane found while the centre ray misses it keeps scanning; the next recovery under the ray starts the game
        r = Cube("camera 0 0 0 0 -30", "plane 0 -1.2 1.5");
        // Pitch -30 looks upward, so the centre ray misses the plane and no stack is placed.
        Assert.Null(GameObject.Find("CubeRoot"));
        Assert.NotNull(GameObject.Find("ARGenerators"));
        r.Run("camera 0 0 0 0 30", "plane lost", "plane back");
        Assert.NotNull(GameObject.Find("CubeRoot"));
        Assert.Null(GameObject.Find("ARGenerators"));
    }

    [Fact]
    public void FirstBlockLandsWholeAndTheNextIsCutToTheOverlap()
    {
        // Space starts the first drop, and the tap lands while that block is still falling.
        var r = Cube("plane 0 -1.2 1.5", "key Space", "tap 540 900", "wait 0.4");
        // the tap came while the first block fell: one block, whole, on the ground
        Assert.Equal(1, GameCtrl_Cube.Instance.MyScore);
        Assert.Equal(0.3f, T("topCube").localScale.x, 3);
        // Block centres sit half a block height above what they rest on. A block is 0.1 tall, so
        // the first is at -1.15 and the second at -1.05.
        Assert.Equal(-1.2f + 0.05f, T("topCube").position.y, 3);
        float x1 = T("topCube").position.x;
        // 27 frames after the first drop the slider (0.1 m a second) is 0.09 past the first block: 0.3 wide leaves 0.21 (0.7)
        r.Run("wait 0.4", "key Space", "wait 0.5");
        var top = T("topCube");
        Assert.Equal(0.21f, top.localScale.x, 3);
        // The trimmed block keeps the overlapping part, so its centre moves by half the 0.09 cut,
        // which is 0.045.
        Assert.Equal(x1 + 0.045f, top.position.x, 3);
        Assert.Equal(-1.2f + 0.15f, top.position.y, 3);
        // The moving block is trimmed to the same width, so the next block slides at 0.21.
        Assert.Equal(0.21f, T("currentGO").localScale.x, 3);
        var overhang = T("Cube(Clone)");
        // The cut-off piece is 0.3 - 0.21 = 0.09 wide and falls away under gravity.
        Assert.Equal(0.09f, overhang.localScale.x, 3);
        Assert.True(overhang.position.y < -1.5f);
        r.Run("wait 2");
        // After 2 s the falling offcut has been destroyed.
        Assert.Null(GameObject.Find("Cube(Clone)"));
    }

    [Fact]
    public void FloorSinksByFourBlocksAtScoresFiveAndNineOnly()
    {
        // the slider turns every 150 frames; blocks dropped 15 frames before and after a turn land straight
        var r = Cube("plane 0 -1.2 1.5");
        // Counts the frames already run, so that each Frame call lands the key press exactly on
        // frame at.
        int tick = 1;
        var floors = new List<float>();
        // Makes two drops 30 frames apart around each listed turn, 10 in all, and the count check
        // stops after nine.
        foreach (int turn in new[] { 150, 450, 750, 1050, 1350 })
            foreach (int at in new[] { turn - 15, turn + 15 })
                if (floors.Count < 9)
                {
                    r.Frame(at - tick);
                    r.Execute("key Space");
                    // Gives each block 25 frames to land before the floor height is read.
                    r.Frame(25);
                    // The press and the 25 settling frames leave the clock at at + 26.
                    tick = at + 26;
                    // Rounding to three decimals lets the list be compared exactly.
                    floors.Add(MathF.Round(T("cubeContainers").position.y, 3));
                }
        Assert.Equal(9, GameCtrl_Cube.Instance.MyScore);
        // Scores 1–4 leave the floor at 0, scores 5–8 sink it by four 0.1 blocks to -0.4, and
        // score 9 sinks it to -0.8.
        Assert.Equal(new[] { 0, 0, 0, 0, -0.4f, -0.4f, -0.4f, -0.4f, -0.8f }, floors);
    }

    [Fact]
    public void BlockThatMissesFallsAndEndsTheGame()
    {
        // The first drop lands. After a 3.5 s wait the slider is off the stack, so the second drop
        // misses.
        var r = Cube("plane 0 -1.2 1.5", "key Space", "wait 0.4", "wait 3.5", "key Space", "wait 0.5", "screen");
        Assert.Contains("text GameOverText: GAME OVER", r.Screen());
        // The score reads 0 after the miss even though one block had landed.
        Assert.Equal(0, GameCtrl_Cube.Instance.MyScore);
        var missed = T("currentGO");
        // The missed block is no longer kinematic, so physics carries it below the floor at -1.2.
        Assert.False(missed.GetComponent<Rigidbody>().isKinematic);
        Assert.True(missed.position.y < -1.2f);
        // Space here does not restart the game, and Btn_Exit goes back to scene 0.
        r.Run("key Space", "wait 0.5", "click Btn_Exit", "wait 0.2", "screen");
        Assert.Equal("scene 0", r.Screen()[0]);
    }

    /// <summary>
    /// Every court run loads scene 7 and adds a plane at (0, -1.2, 1.5) before the caller's lines.
    /// </summary>
    static Runner Court(params string[] lines) =>
        TestKit.Start(new[] { "send SDKManager sendSceneId 7", "wait 0.2", "plane 0 -1.2 1.5" }.Concat(lines).ToArray());

    [Fact]
    public void Basketball()
    {
        var r = Court();
        var stand = T("BasketballStands");
        // The stand goes 3 ahead on the plane and faces back toward the camera.
        Near(new Vector3(0, -1.2f, 3), stand.position);
        Near(Vector3.back, stand.forward);
        // The logged distance is from the camera to the stand: √(3² + 1.2²) = √10.44 ≈ 3.23.
        Assert.True(r.Logged("距离为:3.23"));
        var ball = T("Basketball");
        // Until it is thrown, the ball rides on the camera.
        Assert.Same(Camera.main.transform, ball.parent);
        Near(new Vector3(0, -0.2f, 0.5f), ball.localPosition);

        // Pitch -35 aims upward, and releasing after a 0.8 s hold throws the ball.
        r.Run("camera 0 0 0 0 -35", "hold 540 960 0.8", "wait 1");
        Assert.Null(ball.parent);
        // The shot passes both hoop triggers and logs a score of 1.
        Assert.True(r.Printed("Trigger_Start") && r.Printed("Trigger_End"));
        Assert.True(r.Logged("得分:1"));
        // About 4 s after the throw, the ball is back on the camera at its resting offset.
        r.Run("wait 3.1");
        Assert.Same(Camera.main.transform, ball.parent);
        Near(new Vector3(0, -0.2f, 0.5f), ball.localPosition);

        // a plane found while the centre ray misses it leaves the court hidden until a recovery under the ray
        r = TestKit.Start("send SDKManager sendSceneId 7", "wait 0.2", "camera 0 0 0 0 -30", "plane 0 -1.2 1.5");
        // Pitch -30 misses the plane, so neither the stand nor the ball is created.
        Assert.Null(GameObject.Find("BasketballStands"));
        r.Run("camera 0 0 0 0 30", "plane lost", "plane back");
        Assert.True(GameObject.Find("BasketballStands") != null && GameObject.Find("Basketball") != null);
    }

    [Fact]
    public void ShotForceIsTwoHundredTimesTheHoldCappedAtSix()
    {
        // A level camera and a 1.5 s hold give a force of 200 × 1.5 = 300.
        var r = Court("camera 0 0 0 0 0", "hold 540 960 1.5");
        var body = T("Basketball").GetComponent<Rigidbody>();
        // The force acts for one 0.02 s physics step on a 0.6 mass: 300 × 0.02 / 0.6 = 10 forward.
        Near(new Vector3(0, 0, 300 * 0.02f / 0.6f), body.velocity);
        // The wait lets the ball return before the next hold.
        r.Run("wait 4", "hold 540 960 8");
        // An 8 s hold counts as 6, which gives 1200 and a velocity of 1200 × 0.02 / 0.6 = 40.
        Near(new Vector3(0, 0, 1200 * 0.02f / 0.6f), body.velocity);
    }

    [Fact]
    public void GoalNeedsTheStartTriggerBeforeTheEnd()
    {
        // straight up from under the hoop: the ball enters Trigger_End, turns below Trigger_Start and falls back
        var r = Court("camera 0 -0.95 2.4 0 -90", "hold 540 960 0.5", "wait 1");
        Assert.True(r.Printed("Trigger_End"));
        Assert.False(r.Printed("Trigger_Start"));
        // Reaching the end trigger alone logs no score.
        Assert.False(r.Logged("得分"));
    }
}
