// Job 21: the geometry helpers the plane visuals rest on.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HelperTests
{
    [Fact]
    public void TriangulatorXZCoversASquareWithTwoTriangles()
    {
        var square = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 0, 1), new Vector3(0, 0, 1) };
        int[] tris = TriangulatorXZ.Triangulate(square);
        Assert.Equal(6, tris.Length);
        float area = 0;
        for (int i = 0; i < 6; i += 3)
        {
            Vector3 a = square[tris[i]], b = square[tris[i + 1]], c = square[tris[i + 2]];
            area += Mathf.Abs((b.x - a.x) * (c.z - a.z) - (c.x - a.x) * (b.z - a.z)) / 2;
        }
        Assert.Equal(1f, area, 3);
    }
}
