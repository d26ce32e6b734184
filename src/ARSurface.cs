using System.Collections.Generic;
using GoogleARCore;
using UnityEngine;

/// <summary>
/// Draws one detected plane: its boundary polygon, rebuilt into a mesh every frame. The object
/// stays at the origin, so the plane's world points serve as local vertices.
/// </summary>
public class ARSurface : MonoBehaviour
{
    DetectedPlane m_trackedPlane;
    MeshRenderer m_meshRenderer;
    Mesh m_mesh;
    List<Vector3> m_points = new List<Vector3>();

    public void SetTrackedPlane(DetectedPlane plane, Material mat)
    {
        m_trackedPlane = plane;
        m_mesh = new Mesh();
        gameObject.AddComponent<MeshFilter>().mesh = m_mesh;
        m_meshRenderer = gameObject.AddComponent<MeshRenderer>();
        m_meshRenderer.material = mat;
    }

    private void Update()
    {
        // A plane that stopped tracking (lost, or merged into another) is gone for good; a paused
        // one is only hidden until tracking resumes.
        TrackingState state = m_trackedPlane.TrackingState;
        if (state == TrackingState.Stopped)
        {
            Destroy(gameObject);
            return;
        }
        m_meshRenderer.enabled = state == TrackingState.Tracking;
        if (state != TrackingState.Tracking)
        {
            return;
        }

        m_trackedPlane.GetBoundaryPolygon(m_points);
        m_mesh.Clear();
        m_mesh.vertices = m_points.ToArray();
        m_mesh.triangles = TriangulatorXZ.Triangulate(m_points);
        m_mesh.RecalculateNormals();
    }
}
