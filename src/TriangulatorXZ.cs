/*
 * Ear-clipping triangulation of a polygon in the XZ plane, ignoring y. Area fixes the winding,
 * Snip accepts an ear only if it is convex and holds no other vertex, and Triangulate clips ears
 * until three vertices remain. It returns index triples into the input list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriangulatorXZ
{
    public static int[] Triangulate(List<Vector3> points)
    {
        List<int> indices = new List<int>();

        int n = points.Count;
        // Fewer than three points give an empty array.
        if (n < 3)
            return indices.ToArray();

        int[] V = new int[n];
        // With a positive signed area the list order is kept; otherwise V walks the points in
        // reverse, so Snip's convexity test always sees one winding.
        if (Area(points) > 0)
        {
            for (int v = 0; v < n; v++)
                V[v] = v;
        }
        else
        {
            for (int v = 0; v < n; v++)
                V[v] = (n - 1) - v;
        }

        int nv = n;
        // If 2*nv tries pass without clipping an ear, for example on self-intersecting input, the
        // triangles found so far are returned.
        int count = 2 * nv;
        int m = 0;
        for (int v = nv - 1; nv > 2;)
        {
            if ((count--) <= 0)
                return indices.ToArray();

            int u = v;
            if (nv <= u)
                u = 0;
            v = u + 1;
            if (nv <= v)
                v = 0;
            int w = v + 1;
            if (nv <= w)
                w = 0;

            if (Snip(points, u, v, w, nv, V))
            {
                int a, b, c, s, t;
                a = V[u];
                b = V[v];
                c = V[w];
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
                m++;

                // Removes the clipped vertex v from V by shifting the later entries one step left.
                for (s = v, t = v + 1; t < nv; s++, t++)
                    V[s] = V[t];
                nv--;
                count = 2 * nv;
            }
        }
        // Reversing the whole list also reverses each triangle's winding.
        indices.Reverse();

        return indices.ToArray();
    }

    static float Area(List<Vector3> points)
    {
        int n = points.Count;
        float A = 0.0f;
        for (int p = n - 1, q = 0; q < n; p = q++)
        {
            Vector3 pval = points[p];
            Vector3 qval = points[q];
            A += pval.x * qval.z - qval.x * pval.z;
        }
        return (A * 0.5f);
    }

    static bool Snip(List<Vector3> points, int u, int v, int w, int n, int[] V)
    {
        int p;
        Vector3 A = points[V[u]];
        Vector3 B = points[V[v]];
        Vector3 C = points[V[w]];
        if (Mathf.Epsilon > (((B.x - A.x) * (C.z - A.z)) - ((B.z - A.z) * (C.x - A.x))))
            return false;
        for (p = 0; p < n; p++)
        {
            if ((p == u) || (p == v) || (p == w))
                continue;
            Vector3 P = points[V[p]];
            if (InsideTriangle(A, B, C, P))
                return false;
        }
        return true;
    }

    static bool InsideTriangle(Vector3 A, Vector3 B, Vector3 C, Vector3 P)
    {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = C.x - B.x; ay = C.z - B.z;
        bx = A.x - C.x; by = A.z - C.z;
        cx = B.x - A.x; cy = B.z - A.z;
        apx = P.x - A.x; apy = P.z - A.z;
        bpx = P.x - B.x; bpy = P.z - B.z;
        cpx = P.x - C.x; cpy = P.z - C.z;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
    }
}
