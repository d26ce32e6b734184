using GoogleARCore;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adds one ARSurface object for each plane ARCore reports.
/// </summary>
public class ARSurfaceManager : MonoBehaviour {
    [SerializeField]
    private Material m_surfaceMaterial;
    List<DetectedPlane> m_newPlanes = new List<DetectedPlane>();

    private void Update()
    {
        // If the session is not tracking, we are done with this update.
        if (Session.Status != SessionStatus.Tracking)
        {
            return;
        }

        // Collect the newly detected planes.
        Session.GetTrackables<DetectedPlane>(m_newPlanes, TrackableQueryFilter.New);

        // Show the visual for all new detected planes.
        foreach (var plane in m_newPlanes)
        {
            
            GameObject surfaceObject = new GameObject("ARSurface");
            ARSurface bgSurface = surfaceObject.AddComponent<ARSurface>();
            bgSurface.SetTrackedPlane(plane,m_surfaceMaterial);
        }
    }
}
