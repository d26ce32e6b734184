/*
 * Builds tube meshes along points the user clicks on colliders tagged "plane". DrawPipeA runs
 * every frame, keeps the last three clicked points and drops a marker at each click. The second
 * click draws a straight tube with the two-point DrawPipeB. Every later click draws a tube that
 * bends round a curved corner at the middle point, shaped by the quadratic Bézier in CornerPoint.
 * Each tube is a new GameObject whose mesh is made of rings of eight vertices around the path.
 * cornerPointBStart carries the exit of one corner into the next call, so consecutive corners
 * join.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class drawPipe : MonoBehaviour
{
    /// <summary>
    /// Radius of the tube. It is also the distance before and after each clicked corner where the
    /// curve begins and ends.
    /// </summary>
    public float circleR = 0.5f;

    public Material lineMaterial;

    Vector3 firstPoint=Vector3.zero;
    Vector3 nextPoint = Vector3.zero;
    /// <summary>
    /// Step of the Bézier parameter across a corner. The vertex and index array sizes in the
    /// three-point DrawPipeB rely on this step giving ten curve points.
    /// </summary>
    private float density = 0.1f;

    //绘制标记 辅
    Vector3 i1 = new Vector3(0, 1, 0);
    /// <summary>
    /// i1 and i2 are reference axes, crossed with a segment direction to get a vector perpendicular
    /// to it. i2 is used only when the direction is parallel to i1, where that cross product is
    /// zero.
    /// </summary>
    Vector3 i2 = new Vector3(1, 0, 0);
    /// <summary>
    /// Sliding window of the last three clicked points. A zero vector in a slot means the slot is
    /// not yet filled.
    /// </summary>
    Vector3[] points = new Vector3[3];
    GameObject pointItem;
    /// <summary>
    /// Exit point of the last drawn corner. It stays zero until the first three-point call.
    /// </summary>
    private Vector3 cornerPointBStart = Vector3.zero;
    // Use this for initialization
    void Start()
    {
        points = new Vector3[3] { Vector3.zero, Vector3.zero, Vector3.zero };
    }
    // Update is called once per frame
    void Update()
    {
        DrawPipeA();
    }

    void DrawPipeA()
    {
            // Which branch runs depends on which points are still zero. Example: clicks A, B, C, D
            // give (A); then (A, B) with a straight tube; then (A, B, C) with a corner tube; then
            // (B, C, D) with another corner tube.
            if (Input.GetMouseButtonDown(0))
            {

                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.collider.tag == "plane")
                    {

                         // A hit exactly at the world origin reads as unset, so it is taken as the
                         // first point again.
                         if (firstPoint == Vector3.zero)
                        {
                            firstPoint = hit.point;
                            points[0] = firstPoint;
                            // Each accepted click places a copy of the "Prefabs/point" resource at
                            // the hit. pointItem keeps only the latest copy.
                            pointItem = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/point"), points[0], transform.rotation);
                        }
                        else
                        {
                            if (nextPoint == Vector3.zero)
                            {
                                nextPoint = hit.point;
                                points[1] = nextPoint;
                                DrawPipeB(points[0], points[1]);
                                pointItem = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/point"), points[1], transform.rotation);
                            }
                            else
                            {
                                if (points[2] == Vector3.zero)
                                {
                                    nextPoint = hit.point;
                                    points[2] = nextPoint;
                                    DrawPipeB(points[0], points[1], points[2]);
                                    pointItem = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/point"), points[2], transform.rotation);
                                }
                                else
                                {
                                    // The window shifts by one, so the new corner sits at the
                                    // previous third point.
                                    points[0] = points[1];
                                    points[1] = points[2];
                                    points[2] = hit.point;
                                    DrawPipeB(points[0], points[1], points[2]);
                                    pointItem = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/point"), points[2], transform.rotation);
                                }
                            }
                        }
                    }
                }
            }
  
        }

    void DrawPipeB(Vector3 firstP,Vector3 secondP)
    {
        //线段方向向量
        Vector3 n = secondP - firstP;
        //单位方向向量
        Vector3 n0 = n / Mathf.Sqrt(n.x * n.x + n.y * n.y + n.z * n.z);
        // The straight tube stops circleR short of secondP, which is where the corner curve of the
        // next three-point call begins.
        Vector3 secondPF = secondP - n0 * circleR;

        GameObject MeshCol = new GameObject("MeshLine");
        MeshCol.AddComponent<MeshFilter>();
        MeshCol.AddComponent<MeshRenderer>();
        // If lineMaterial is unset, the method logs and returns, leaving the new object without a
        // mesh.
        if (lineMaterial == null)
        {
            Debug.Log("The line material is empty！ 线段未添加材质球！");
            return;
        }
        else
        {
            MeshCol.GetComponent<MeshRenderer>().material = lineMaterial;
        }
        //绘制8个顶点
        Vector3 vec1 = Vector3.Cross(n, i1);
        // For a vertical segment n × (0,1,0) is zero, so (1,0,0) is crossed instead. Example: n =
        // (0,0,1) gives a = (-1,0,0) and b = n × a = (0,-1,0).
        if (vec1 == Vector3.zero)
        {
            vec1 = Vector3.Cross(n, i2);
        }
        // a and b are unit vectors perpendicular to n and to each other. Ring vertex k lies at the
        // center plus circleR·(cos(kπ/4)·a + sin(kπ/4)·b).
        Vector3 a = Vector3.Normalize(vec1);
        Vector3 vec2 = Vector3.Cross(n, a);
        Vector3 b = Vector3.Normalize(vec2);
        float degree = 0;
        int nearIndex = 0;
        // Vertices 0–7 form the ring around firstP and 8–15 the ring around secondPF, in the same
        // angular order, so vertex i faces vertex i + 8.
        Vector3[] _Vertices = new Vector3[16];
        Vector3 circleXYZFirst = Vector3.zero;
        // Steps of π/4 give eight vertices per ring. The float sum of eight steps falls just short of
        // 2π, so each loop bound leaves a margin (else a ninth vertex overruns the arrays).
        while (degree < 2 * Mathf.PI - 0.01f)
        {
            circleXYZFirst.x = firstP.x + circleR * Mathf.Cos(degree) * a.x + circleR * Mathf.Sin(degree) * b.x;
            circleXYZFirst.y = firstP.y + circleR * Mathf.Cos(degree) * a.y + circleR * Mathf.Sin(degree) * b.y;
            circleXYZFirst.z = firstP.z + circleR * Mathf.Cos(degree) * a.z + circleR * Mathf.Sin(degree) * b.z;
            _Vertices[nearIndex] = circleXYZFirst;
            degree = degree + Mathf.PI / 4;
            nearIndex++;
        }

        degree = 0;
        int farIndex = 8;
        Vector3 circleXYZNext = Vector3.zero;
        while (degree < 2 * Mathf.PI - 0.01f)
        {
            circleXYZNext.x = secondPF.x + circleR * Mathf.Cos(degree) * a.x + circleR * Mathf.Sin(degree) * b.x;
            circleXYZNext.y = secondPF.y + circleR * Mathf.Cos(degree) * a.y + circleR * Mathf.Sin(degree) * b.y;
            circleXYZNext.z = secondPF.z + circleR * Mathf.Cos(degree) * a.z + circleR * Mathf.Sin(degree) * b.z;
            _Vertices[farIndex] = circleXYZNext;
            degree = degree + Mathf.PI / 4;
            farIndex++;
        }
        //定义要绘制的三角面
        int[] _Triangles = new int[] { 0, 1, 8, 1, 9, 8
                                                            ,1, 2, 9, 2, 10, 9
                                                            ,2, 3, 10, 3, 11, 10
                                                            ,3, 4, 11, 4, 12, 11
                                                            ,4, 5, 12, 5, 13, 12
                                                            , 5, 6, 13, 6, 14, 13
                                                            , 6, 7, 14, 7, 15, 14
                                                            , 7, 0, 15,0, 8, 15};
        // The index list above joins vertices i and i+1 with i+8 and i+9 using two triangles per
        // side. The last side wraps 7 to 0 and 15 to 8, and both ends of the tube stay open.
        Mesh _Mesh = new Mesh();
        _Mesh.Clear();
        _Mesh.vertices = _Vertices;
        _Mesh.triangles = _Triangles;
        // Normals are rebuilt from the triangles so the tube is lit.
        _Mesh.RecalculateNormals();
        MeshCol.GetComponent<MeshFilter>().mesh = _Mesh;
    }

    void DrawPipeB(Vector3 firstP, Vector3 secondP,Vector3 thirdP)
    {
        //起始方向向量
        Vector3 n1 = secondP - firstP;
        Vector3 n2 = thirdP - secondP;
        // n10 and n20 are the unit directions of the legs into and out of the corner at secondP.
        // Example: firstP (0,0,0), secondP (2,0,0), thirdP (2,0,2) and circleR 0.5 give
        // cornerPointF (1.5,0,0), cornerPointB (2,0,0.5) and cornerPointB_B (2,0,1.5).
        Vector3 n10 = n1 / Mathf.Sqrt(n1.x * n1.x + n1.y * n1.y + n1.z * n1.z);
        Vector3 cornerPointF = secondP - n10 * circleR;
        Vector3 n20 = n2 / Mathf.Sqrt(n2.x * n2.x + n2.y * n2.y + n2.z * n2.z);
        Vector3 cornerPointB = secondP + n20 * circleR;
        Vector3 cornerPointB_B = thirdP - n20 * circleR;
        List<Vector3> cornerPoints = new List<Vector3> { };
        cornerPoints.Clear();
        // The first three-point call starts at firstP, so its first segment runs along the leg the
        // straight tube already covers. Later calls start where the previous corner ended.
        if (cornerPointBStart == Vector3.zero)
        {
            cornerPoints.Add(firstP);
        }
        else
        {
            cornerPoints.Add(cornerPointBStart);
        }
        cornerPointBStart = cornerPointB;
        float k = 0;
        // Ten float steps of 0.1 sum to just over 1, so the loop adds ten points at k = 0.1
        // through 1.0, the last one at cornerPointB. With the start and end points this makes
        // twelve points, eleven segments and twelve rings.
        while (k < 1)
        {
            // The clicked corner secondP is the Bézier control point, so the curve bends toward it
            // without passing through it.
            Vector3 cornerPoint = CornerPoint(k + density, cornerPointF, cornerPointB, secondP);
            cornerPoints.Add(cornerPoint);
            k = k + density;
        }
        cornerPoints.Add(cornerPointB_B);


        GameObject MeshCol = new GameObject("MeshLine");
        MeshCol.AddComponent<MeshFilter>();
        MeshCol.AddComponent<MeshRenderer>();
        if (lineMaterial == null)
        {
            Debug.Log("The line material is empty！ 线段未添加材质球！");
            return;
        }
        else
        {
            MeshCol.GetComponent<MeshRenderer>().material = lineMaterial;
        }

        //绘制8个顶点
        Vector3[] _Vertices = new Vector3[16];
        
        Vector3 circleXYZFirst = Vector3.zero;
        Vector3 circleXYZNext = Vector3.zero;
        // 96 is twelve rings of eight vertices.
        Vector3[] _VerticesAll = new Vector3[96];
        List<Vector3> _VerticesAllList = new List<Vector3> { };
        _VerticesAllList.Clear();
        for (int j = 1; j < cornerPoints.Count; j++)
        {
            //线段方向向量
            Vector3 n = cornerPoints[j] - cornerPoints[j - 1];



            //绘制8个顶点
            Vector3 vec1 = Vector3.Cross(n, i1);
            if (vec1 == Vector3.zero)
            {
                vec1 = Vector3.Cross(n, i2);
            }
            Vector3 a = Vector3.Normalize(vec1);
            Vector3 vec2 = Vector3.Cross(n, a);
            Vector3 b = Vector3.Normalize(vec2);
            float degree = 0;
            int nearIndex = 0;
            // The first segment builds both of its rings. Every later segment copies the previous
            // far ring (8–15) into its near ring (0–7) and builds only a new far ring. So each
            // ring enters _VerticesAllList once: 8 + 11 × 8 = 96.
            if (j == 1)
            {
                degree = 0;
                nearIndex = 0;
                while (degree < 2 * Mathf.PI - 0.01f)
                {
                    circleXYZFirst.x = cornerPoints[j - 1].x + circleR * Mathf.Cos(degree) * a.x + circleR * Mathf.Sin(degree) * b.x;
                    circleXYZFirst.y = cornerPoints[j - 1].y + circleR * Mathf.Cos(degree) * a.y + circleR * Mathf.Sin(degree) * b.y;
                    circleXYZFirst.z = cornerPoints[j - 1].z + circleR * Mathf.Cos(degree) * a.z + circleR * Mathf.Sin(degree) * b.z;
                    _Vertices[nearIndex] = circleXYZFirst;
                    _VerticesAllList.Add(_Vertices[nearIndex]);
                    degree = degree + Mathf.PI / 4;
                    nearIndex++;
                }

            }
            else
            {
                degree = 0;
                nearIndex = 0;
                while (degree < 2 * Mathf.PI - 0.01f)
                {
                    _Vertices[nearIndex] = _Vertices[nearIndex + 8];
                    degree = degree + Mathf.PI / 4;
                    nearIndex++;
                }
            }


            degree = 0;
            int farIndex = 8;
            
            while (degree < 2 * Mathf.PI - 0.01f)
            {
                // The far ring uses the current segment's a and b, while the copied near ring kept
                // the previous segment's basis.
                circleXYZNext.x = cornerPoints[j].x + circleR * Mathf.Cos(degree) * a.x + circleR * Mathf.Sin(degree) * b.x;
                circleXYZNext.y = cornerPoints[j].y + circleR * Mathf.Cos(degree) * a.y + circleR * Mathf.Sin(degree) * b.y;
                circleXYZNext.z = cornerPoints[j].z + circleR * Mathf.Cos(degree) * a.z + circleR * Mathf.Sin(degree) * b.z;
                _Vertices[farIndex] = circleXYZNext;
                _VerticesAllList.Add(_Vertices[farIndex]);
                degree = degree + Mathf.PI / 4;
                farIndex++;
            }
            

        }
        for (int m = 0; m < _VerticesAllList.Count; m++)
        {
            _VerticesAll[m] = _VerticesAllList[m];
        }

        //定义要绘制的三角面
        int[] _TrianglesBase = new int[] { 0, 1, 8, 1, 9, 8
                                                            ,1, 2, 9, 2, 10, 9
                                                            ,2, 3, 10, 3, 11, 10
                                                            ,3, 4, 11, 4, 12, 11
                                                            ,4, 5, 12, 5, 13, 12
                                                            , 5, 6, 13, 6, 14, 13
                                                            , 6, 7, 14, 7, 15, 14
                                                            , 7, 0, 15,0, 8, 15};
        // 528 is eleven segments of 48 indices. Block s repeats the base pattern offset by 8·s,
        // which joins ring s to ring s+1 in _VerticesAll.
        int[] _Triangles = new int[528];
        for(int l = 0; l < 48; l++)
        {
            _Triangles[l] = _TrianglesBase[l];
            _Triangles[l + 48] = _TrianglesBase[l] + 8;
            _Triangles[l + 96] = _TrianglesBase[l] + 16;
            _Triangles[l + 144] = _TrianglesBase[l] + 24;
            _Triangles[l + 192] = _TrianglesBase[l] + 32;
            _Triangles[l + 240] = _TrianglesBase[l] + 40;
            _Triangles[l + 288] = _TrianglesBase[l] + 48;
            _Triangles[l + 336] = _TrianglesBase[l] + 56;
            _Triangles[l + 384] = _TrianglesBase[l] + 64;
            _Triangles[l + 432] = _TrianglesBase[l] + 72;
            _Triangles[l + 480] = _TrianglesBase[l] + 80;
        }
        Mesh _Mesh = new Mesh();
        _Mesh.Clear();
        _Mesh.vertices = _VerticesAll;
        _Mesh.triangles = _Triangles;
        _Mesh.RecalculateNormals();
        MeshCol.GetComponent<MeshFilter>().mesh = _Mesh;
    }

    /// <summary>
    /// Quadratic Bézier from firstPot to endPot with control point midPot, written as k²(end −
    /// 2·mid + first) + first + 2k(mid − first). That equals (1−k)²·first + 2k(1−k)·mid + k²·end. k
    /// = 0 gives firstPot, k = 1 gives endPot, and k = 0.5 gives 0.25·first + 0.5·mid + 0.25·end.
    /// </summary>
    Vector3 CornerPoint(float k,Vector3 firstPot,Vector3 endPot,Vector3 midPot)
    {
        Vector3 point = new Vector3();
        point.x = k * k * (endPot.x - 2 * midPot.x + firstPot.x) + firstPot.x + 2 * k * (midPot.x - firstPot.x);
        point.y = k * k * (endPot.y - 2 * midPot.y + firstPot.y) + firstPot.y + 2 * k * (midPot.y - firstPot.y);
        point.z = k * k * (endPot.z - 2 * midPot.z + firstPot.z) + firstPot.z + 2 * k * (midPot.z - firstPot.z);

        return point;
    }
}
