// The file, texture, screenshot and model loading helpers; the text and geometry helpers.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraleVel;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests call the helpers directly. Checks that need GameObjects, meshes, files, cameras or
/// frames first call TestKit.Start, which gives them an engine run on a fresh copy of the sample
/// data.
/// </summary>
public class HelperTests
{
    [Fact]
    public void TriangulatorXZCoversASquareWithTwoTriangles()
    {
        // The unit square lies on the ground plane with y at zero, so only x and z reach the
        // triangulator.
        var square = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 0, 1), new Vector3(0, 0, 1) };
        int[] tris = TriangulatorXZ.Triangulate(square);
        // Four corners need two triangles of three indices each, so the array holds 6 entries.
        Assert.Equal(6, tris.Length);
        float area = 0;
        for (int i = 0; i < 6; i += 3)
        {
            Vector3 a = square[tris[i]], b = square[tris[i + 1]], c = square[tris[i + 2]];
            // Half the absolute cross product in x and z is each triangle's area whatever its
            // winding. For example, (0,0,0), (1,0,0), (1,0,1) gives |1·1 − 1·0| / 2 = 0.5, and the
            // two halves add up to 1.
            area += Mathf.Abs((b.x - a.x) * (c.z - a.z) - (c.x - a.x) * (b.z - a.z)) / 2;
        }
        // Comparing to three decimal places absorbs float rounding.
        Assert.Equal(1f, area, 3);
    }

    /// <summary>
    /// Adds up CalculateArea over each index triple, so the result is the area the triangulation
    /// really covers.
    /// </summary>
    static float Area(List<Vector3> p, int[] t) => Enumerable.Range(0, t.Length / 3).Sum(i => UnityHelper.CalculateArea(new List<Vector3> { p[t[3 * i]], p[t[3 * i + 1]], p[t[3 * i + 2]] }));

    [Fact]
    public void TriangulatorXZClipsConcaveOutlinesEitherWayRound()
    {
        // This L-shape is a 2 by 2 square minus the 1 by 1 corner beyond (1,0,1), which is the
        // reflex vertex, so its area is 4 − 1 = 3.
        var l = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 0, 1), new Vector3(1, 0, 1), new Vector3(1, 0, 2), new Vector3(0, 0, 2) };
        // Six vertices give four triangles, which is 12 indices.
        Assert.Equal(12, TriangulatorXZ.Triangulate(l).Length);
        Assert.Equal(3, Area(l, TriangulatorXZ.Triangulate(l)), 3);
        // Reversing the list flips the winding, and the covered area must still come out as 3.
        l.Reverse();
        Assert.Equal(3, Area(l, TriangulatorXZ.Triangulate(l)), 3);
        // Two points make no triangle, and the result is an empty array rather than an exception.
        Assert.Empty(TriangulatorXZ.Triangulate(l.Take(2).ToList()));
    }

    [Fact]
    public void UnityHelperParsesTextAndMeasures()
    {
        // ToStringArray drops the brackets and quotes. Unquoted "[9,18]" comes back as the single
        // element "9,18", so bare commas are not split on.
        Assert.Equal(new[] { "a", "b" }, "[\"a\",\"b\"]".ToStringArray());
        Assert.Equal(new[] { "9,18" }, "[9,18]".ToStringArray());
        // Splitting on "},", the first element loses its closing brace ("{a") and the last keeps
        // it ("{b}").
        Assert.Equal(new[] { "{a", "{b}" }, "[{a},{b}]".ToObjectList());
        // Components are joined by commas with no spaces, and whole numbers carry no decimals.
        Assert.Equal("1.5,2,3", new Vector3(1.5f, 2, 3).ToStr());
        // A string with only two components becomes Vector3.zero instead of throwing.
        Assert.Equal(new[] { new Vector3(1.5f, 2, 3), Vector3.zero }, UnityHelper.ToV3List(new[] { "1.5,2,3", "1,2" }));
        var square = new List<Vector3> { Vector3.zero, new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(1, 0, 0) };
        // The unit square gives area 1, and a two-point list gives 0.
        Assert.Equal((1f, 0f), (UnityHelper.CalculateArea(square), UnityHelper.CalculateArea(square.Take(2).ToList())));
        // The centre of the four corners is their mean, (0.5, 0, 0.5).
        Assert.Equal(new Vector3(0.5f, 0, 0.5f), UnityHelper.getCenterOfGravityPoint(square));
        // An empty list is not an error here: the centre comes back with NaN components.
        Assert.True(float.IsNaN(UnityHelper.getCenterOfGravityPoint(new List<Vector3>()).x));
        // The result is three strings: two degree, minute and second texts with the seconds to two
        // decimals, then a plain number.
        Assert.Equal(new[] { "35°07′00.00″", "102°06′40.00″", "3000" }, UnityHelper.Vectro3ToCoordinate(new Vector3(0, 0, 200)));
        // The hash is uppercase hex, and "abc" gives the well-known MD5 test value.
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", UnityHelper.Md5Sum("abc"));
        // A character outside ASCII hashes the same as '?'.
        Assert.Equal(UnityHelper.Md5Sum("?"), UnityHelper.Md5Sum("中"));
        // GetMultiple rounds the quotient up: 10 / 3 gives 4, while 9 / 3 gives exactly 3.
        Assert.Equal((4, 3), (UnityHelper.GetMultiple(10, 3), UnityHelper.GetMultiple(9, 3)));
        // The result holds each index from 3 up to 7 once; the upper bound 8 is left out.
        Assert.Equal(new[] { 3, 4, 5, 6, 7 }, UnityHelper.GetIndexRandomNum(3, 8).OrderBy(i => i));
        // Any slot can be drawn: two values come in both orders.
        Assert.Equal(2, Enumerable.Range(0, 60).Select(_ => string.Join(",", UnityHelper.GetIndexRandomNum(0, 2))).Distinct().Count());

        var r = TestKit.Start();
        // The plate sits at x = 5, so the measured segment comes out in world space around that
        // point.
        var plate = new GameObject("Plate").At(5, 0, 0).AddComponent<MeshFilter>();
        // Scaling by 2 and shifting by (−1,0,−1) turns the unit square into corners (−1,0,−1),
        // (−1,0,1), (1,0,1) and (1,0,−1).
        plate.sharedMesh = new Mesh { vertices = square.Select(v => v * 2 - new Vector3(1, 0, 1)).ToArray() };
        // Extremes by x (-1,0,-1), (1,0,-1) and by z (-1,0,-1), (1,0,1): height |(6,0,0) - (4,0,-1)|, along x.
        float h = UnityHelper.GetMeshSize(plate.transform, out var start, out var end, out var along, out _);
        // The difference (2,0,1) has length √(4 + 1) = √5 ≈ 2.2361, checked to four places.
        Assert.Equal(Mathf.Sqrt(5), h, 4);
        // The segment is centred on the plate's position and runs along world x, so its ends are 5
        // − h/2 and 5 + h/2.
        Assert.True(along == Vector3.right && start == new Vector3(5 - h / 2, 0, 0) && end == new Vector3(5 + h / 2, 0, 0));
        var models = new Dictionary<int, MonoBehaviour> { [1] = new GameObject("M").AddComponent<TestUI>() };
        // ClearAllGameObject must both empty the dictionary and destroy each component's
        // GameObject.
        models.ClearAllGameObject();
        // Unity destroys objects at the end of the frame, so one frame must pass before
        // GameObject.Find can miss "M".
        r.Frame();
        Assert.True(models.Count == 0 && GameObject.Find("M") == null);
    }

    [Fact]
    public void FileSpriteTextureScreenshotAndModelToolsDoWhatTheySay()
    {
        var r = TestKit.Start();
        string dir = Application.persistentDataPath;
        // LoadFile returns the text with a newline after it, so "hi" reads back as "hi\n".
        FileTools.CreateFile(dir, "a.txt", "hi");
        Assert.True(FileTools.CheckFile(dir, "a.txt") && FileTools.LoadFile(dir, "a.txt") == "hi\n");
        FileTools.DeleteFile(dir, "a.txt");
        // Deleting from a folder that does not exist must not throw.
        FileTools.DeleteFile(dir + "/none", "a.txt");
        Assert.False(FileTools.CheckFile(dir + "/a.txt"));
        // ThrowsAny accepts any IOException subtype, such as a file-not-found error.
        Assert.ThrowsAny<IOException>(() => FileTools.LoadFile(dir, "a.txt"));

        string url = dir + "/icon.png";
        var first = Sprite.Create(new Texture2D(8, 4), new Rect(0, 0, 8, 4), Vector2.zero);
        SpriteCacheManager.AddSprite(url, first);
        // A second AddSprite with the same url and a null sprite must leave the first entry in
        // place.
        SpriteCacheManager.AddSprite(url, null);
        Assert.True(SpriteCacheManager.GetSprite(url, out var got) && got == first);
        Assert.False(SpriteCacheManager.GetSprite(dir, out _));

        // After the Base64 round trip the texture has the decoded image's 8 by 4 size, not the 1
        // by 1 passed in.
        var back = UnityHelper.Base64ToTexture(UnityHelper.Texture2DToBase64(first.texture), 1, 1);
        Assert.Equal((8, 4), (back.width, back.height));
        // ScaleTexture returns a new texture that keeps the source's pixel format.
        var half = UnityHelper.ScaleTexture(back, 4, 2);
        Assert.Equal((4, 2, back.format), (half.width, half.height, half.format));
        // Bilinear resizes the given texture in place, so back itself becomes 2 by 2.
        TextureScale.Bilinear(back, new Vector2(2, 2));
        Assert.Equal((2, 2), (back.width, back.height));
        // The sprite has the requested size, and its pivot is at the bottom-left corner.
        var sprite = ScreenShotTools.GetSprite(Camera.main, new Vector2(540, 960));
        Assert.Equal((540f, 960f, Vector2.zero), (sprite.rect.width, sprite.rect.height, sprite.pivot));
        // A rect away from the corner reads the camera's whole view at the rect's size.
        var part = ScreenShotTools.GetTexture(Camera.main, new Vector2(100, 50), new Vector2(20, 10));
        Assert.Equal((20, 10), (part.width, part.height));
        // The top-right pixel of the 20 by 10 result carries the camera's background blue, so the
        // whole rect was filled.
        Assert.Equal(Camera.main.backgroundColor.b, part.GetPixel(19, 9).b, 2);
        Assert.False(r.Printed("out of bounds"));
        // The returned path is the folder, a slash, the name and ".png".
        Assert.Equal(dir + "/p.png", ScreenShotTools.SaveTexturePng(half, dir, "p"));
        string shot = null;
        // The full-screen callback gets the path and a texture 1080 pixels wide. Its assignment
        // must run before the next callback appends to shot.
        ScreenShotTools.CaptureFullScreen((path, t) => shot = path + t.width, dir + "/full.png");
        ScreenShotTools.CaptureScreen((t, o) => shot += "," + t.height, new Rect(0, 0, 10, 20));
        // Both captures finish on a later frame, so shot is only complete after r.Frame(): first
        // the path plus "1080", then ",20".
        r.Frame();
        Assert.True(shot == dir + "/full.png1080,20" && File.Exists(dir + "/full.png") && File.Exists(dir + "/p.png"));

        // One model file names a model. The other's only asset is an AugmentedImageDatabase.
        File.WriteAllText(dir + "/ghost.lk", "{\"name\": \"Ghost\"}");
        File.WriteAllText(dir + "/db.lk", "{\"assets\": [{\"type\": \"AugmentedImageDatabase\"}]}");
        var loaded = new List<GameObject>();
        new LoadModelTools().GetModelFromUrl(dir + "/ghost.lk", loaded.Add);
        new LoadModelTools().GetModelFromUrl(dir + "/db.lk", loaded.Add);
        // Loading takes frames, so two frames pass before the callbacks' results are read.
        r.Frame(2);
        Assert.Equal("Ghost", loaded[0].name);
        // Results arrive in request order, and the database-only file yields null instead of a
        // GameObject.
        Assert.Null(loaded[1]);
        Assert.True(r.Logged("加载了模型:Ghost") && !r.Printed("error:"));
    }
}
