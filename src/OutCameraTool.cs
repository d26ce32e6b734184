/*
 * Calls OnEnterCamera and OnExitCamera when Unity reports this object's renderer becoming visible
 * or invisible to a camera. Either callback may be left unset.
 */
using UnityEngine;

public class OutCameraTool : MonoBehaviour
{
    public System.Action OnExitCamera;
    public System.Action OnEnterCamera;
    void Start()
    {
    }

    void OnBecameVisible()
    {
        if (OnEnterCamera != null) { OnEnterCamera(); }
    }

    void OnBecameInvisible()
    {
        if (OnExitCamera != null) { OnExitCamera(); }

    }
}
