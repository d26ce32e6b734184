// Scene 8, drawing lines in the air (with the colour picker) and drawing pipes on the floor.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DrawingTests
{
    const string Scene8 = "send SDKManager sendSceneId 8";
    /// <summary>
    /// Pure primary colours, so line colours can be compared exactly.
    /// </summary>
    static readonly Color Red = new Color(1, 0, 0), Green = new Color(0, 1, 0), Blue = new Color(0, 0, 1);

    static LineRenderer[] Lines() => Engine.All<LineRenderer>().ToArray();
    /// <summary>
    /// Line colour is read from the material's "_EmisColor" property, not from the renderer's own
    /// colours.
    /// </summary>
    static Color Colour(LineRenderer l) => l.material.GetColor("_EmisColor");
    /// <summary>
    /// Copies the renderer's positions into a new array sized by positionCount.
    /// </summary>
    static Vector3[] Points(LineRenderer l)
    {
        var p = new Vector3[l.positionCount];
        l.GetPositions(p);
        return p;
    }
    /// <summary>
    /// Point counts of all lines, in the order Lines() returns them.
    /// </summary>
    static int[] Counts() => Lines().Select(l => l.positionCount).ToArray();
    /// <summary>
    /// Allows 0.001 of error and prints both vectors on failure.
    /// </summary>
    static void Near(Vector3 want, Vector3 got) => Assert.True((want - got).magnitude < 1e-3f, want + " != " + got);

    [Fact]
    public void DrawInTheAirWithThePickedColourDeleteAndTakeAPhoto()
    {
        // The handle starts at the palette's bottom-left corner (752, 1372); x 148 of 256 is the green band.
        var r = TestKit.Start(Scene8, "wait 0.2", "drag 752 1372 900 1500", "drag 300 1200 700 1300", "screen");
        // The screen dump lists the single stroke with 10 points.
        Assert.Contains("object Line(Clone) (0.00, 0.00, 0.00) line 10 points", r.Screen());
        var line = Lines().Single();
        Assert.Equal(Green, Colour(line));
        // Every point lies 2 units ahead of the camera along z.
        Assert.All(Points(line), p => Assert.Equal(2, p.z - Camera.main.transform.position.z, 4));
        // The last point is the drag's end pixel projected to depth 2.
        Near(Camera.main.ScreenToWorldPoint(new Vector3(700, 1300, 2)), Points(line).Last());

        // DeleteLastButton removes only the newer stroke, leaving the first one.
        r.Run("drag 300 1100 700 1000", "click DeleteLastButton");
        Assert.Equal(new[] { line }, Lines());
        r.Run("drag 300 1100 700 1000", "click DeleteAllButton");
        Assert.Empty(Lines());

        // Holding at (540, 100) takes a photo and draws nothing.
        r.Run("hold 540 100 0.2");
        // Exactly one PNG named mirovio… exists in persistent data.
        string photo = Directory.GetFiles(Application.persistentDataPath, "mirovio*.png").Single();
        // The log carries RESULT_PIC followed by the start of the photo's folder path.
        Assert.True(r.Logged("RESULT_PIC" + Path.GetDirectoryName(photo).Substring(0, 10)));
        Assert.Empty(Lines());
        // No step printed an error line.
        Assert.DoesNotContain(r.Output, l => l.StartsWith("error:"));
    }

    [Fact]
    public void CloserThanSmoothIsLeftOutAndOnePointFillsNothing()
    {
        // A still press keeps one point, which the renderer is not given.
        var r = TestKit.Start(Scene8, "wait 0.2", "hold 300 1200 0.3");
        // The still press creates a renderer holding zero points.
        Assert.Equal(new[] { 0 }, Counts());
        // 18 pixels in 9 steps at two units deep: about 0.0024 a step, so only every fifth sample is kept.
        r.Run("drag 300 1200 318 1200 0.3");
        // Index 1 is the new drag, after the empty renderer from the hold.
        var points = Points(Lines()[1]);
        Assert.Equal(2, points.Length);
        // Consecutive kept points are at least Smooth apart.
        Assert.True(Vector3.Distance(points[0], points[1]) >= GameCtrl_DrawLine.Instance.Smooth);
    }

    [Fact]
    public void DeletingGoesNewestFirst()
    {
        // Drag time sets the sample count: 0.1 s gives 4 points, 0.2 s gives 7 and the default
        // gives 10.
        var r = TestKit.Start(Scene8, "wait 0.2", "drag 300 1200 700 1200 0.1", "drag 300 1100 700 1100 0.2", "drag 300 1000 700 1000");
        Assert.Equal(new[] { 4, 7, 10 }, Counts());
        r.Run("click DeleteLastButton");
        Assert.Equal(new[] { 4, 7 }, Counts());
        r.Run("click DeleteLastButton");
        Assert.Equal(new[] { 4 }, Counts());
        // Deleting all twice and then deleting last on an empty list must not fail (checked by the
        // error-line assertion below).
        r.Run("drag 300 1000 700 1000", "click DeleteAllButton", "click DeleteAllButton", "click DeleteLastButton");
        Assert.Empty(Lines());
        Assert.DoesNotContain(r.Output, l => l.StartsWith("error:"));
    }

    [Fact]
    public void TheColourIsReadWhenAStrokeStarts()
    {
        // The first stroke uses the starting white. The palette drag then moves the handle to the
        // red band.
        var r = TestKit.Start(Scene8, "wait 0.2", "drag 300 1200 700 1200", "drag 752 1372 772 1450");
        // Changing the colour afterwards does not recolour a finished line.
        Assert.Equal(Color.white, Colour(Lines()[0]));
        Assert.Equal(Red, GameCtrl_DrawLine.Instance.LineColor);
        r.Run("drag 300 1100 700 1100");
        // Past the palette's right edge the handle is held at x 255: the blue band.
        r.Run("drag 772 1450 1060 1450");
        Assert.Equal(Blue, GameCtrl_DrawLine.Instance.LineColor);
        r.Run("drag 300 1000 700 1000");
        // Each line keeps the colour picked when its press began.
        Assert.Equal(new[] { Color.white, Red, Blue }, Lines().Select(Colour));
    }

    [Fact]
    public void APressThatStartsOverUIDrawsNothing()
    {
        // All three presses begin on UI: the palette, a point at (930, 100) dragged into the view,
        // and the photo button.
        TestKit.Start(Scene8, "wait 0.2", "drag 900 1500 500 1000", "drag 930 100 930 1200", "hold 540 100 0.2");
        Assert.Empty(Lines());
        // The drawing flag is left off after presses that began on UI.
        Assert.False(GameCtrl_DrawLine.Instance.Draw);
    }

    /// <summary>
    /// Meshes of every MeshFilter, one per tube.
    /// </summary>
    static Mesh[] Meshes() => Engine.All<MeshFilter>().Select(f => f.sharedMesh).ToArray();
    static Vector3[] Markers() => Engine.Objects.Where(g => g.name == "point(Clone)").Select(g => g.transform.position).ToArray();
    /// <summary>
    /// Averages the i-th group of eight vertices, which gives the centre of that tube
    /// cross-section.
    /// </summary>
    static Vector3 Ring(Mesh m, int i) => m.vertices.Skip(8 * i).Take(8).Aggregate(Vector3.zero, (a, v) => a + v) / 8;

    [Fact]
    public void ClicksOnTheFloorDropPointsAndBuildTubes()
    {
        // Only one of these two taps leaves a marker, and a single point builds no tube.
        var r = TestKit.Start(Scene8, "wait 0.2", "tap 540 300", "tap 540 1500");
        Assert.Single(Markers());
        Assert.Empty(Meshes());
        r.Run("tap 700 400", "tap 300 500", "screen");
        var p = Markers();
        Assert.Equal(3, p.Length);
        // Every marker sits at height 0.05.
        Assert.All(p, v => Assert.Equal(0.05f, v.y, 4));
        var m = Meshes();
        // A straight tube has 2 rings of 8 vertices (16). A bent one has 12 rings (96).
        Assert.Equal(new[] { 16, 96 }, m.Select(x => x.vertexCount));
        // Each band between rings is 8 quads, or 48 indices. So 16 vertices give 48 indices, and
        // 12 rings give 11 × 48 = 528.
        Assert.Equal(new[] { 48, 528 }, m.Select(x => x.triangles.Length));
        Near(p[0], Ring(m[0], 0));
        // The straight tube stops 0.5 short of the second point, leaving room for the bend.
        Near(p[1] - (p[1] - p[0]).normalized * 0.5f, Ring(m[0], 1));
        Assert.Contains("object MeshLine (0.00, 0.00, 0.00) mesh 96 vertices", r.Screen());
        Assert.DoesNotContain(r.Output, l => l.StartsWith("error:"));
    }

    [Fact]
    public void BentTubesCurveRoundTheMiddleOfTheLastThreePoints()
    {
        // Four points give one straight tube and two bent ones.
        TestKit.Start(Scene8, "wait 0.2", "tap 540 300", "tap 700 400", "tap 300 500", "tap 540 550");
        var p = Markers();
        var m = Meshes();
        Assert.Equal(new[] { 16, 96, 96 }, m.Select(x => x.vertexCount));
        Vector3 start = p[0];
        for (int i = 1; i <= 2; i++)
        {
            // back and ahead are 0.5-long steps along the incoming and outgoing directions at
            // p[i].
            Vector3 back = (p[i] - p[i - 1]).normalized * 0.5f, ahead = (p[i + 1] - p[i]).normalized * 0.5f;
            // Each bent tube starts where the previous tube ended.
            Near(start, Ring(m[i], 0));
            // The curve point at k 0.5 is (1-k)²·(p - back) + 2k(1-k)·p + k²·(p + ahead).
            Near(0.25f * (p[i] - back) + 0.5f * p[i] + 0.25f * (p[i] + ahead), Ring(m[i], 5));
            // Rings 1 to 10 follow the curve at k = ring / 10, so ring 10 is k = 1, the point 0.5
            // past p[i].
            Near(p[i] + ahead, Ring(m[i], 10));
            // The last ring stops 0.5 before the newest point.
            Near(p[i + 1] - ahead, Ring(m[i], 11));
            // The next tube begins where this curve ends.
            start = p[i] + ahead;
        }
    }

    [Fact]
    public void WithoutALineMaterialTheTubeStaysEmpty()
    {
        var r = TestKit.Start(Scene8, "wait 0.2");
        // Clears the material on the scene's only pipe drawer before any tap.
        Engine.All<drawPipe>().Single().lineMaterial = null;
        r.Run("tap 540 300", "tap 700 400");
        Assert.True(r.Printed("The line material is empty"));
        // The MeshLine object is still created, but every mesh stays null.
        Assert.Single(Engine.Objects, g => g.name == "MeshLine");
        Assert.DoesNotContain(Meshes(), x => x != null);
    }
}
