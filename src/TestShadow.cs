/*
 * Every frame, feeds a planar-shadow material on this object's skinned mesh with its position, the
 * directional light's forward direction and a horizontal ground plane.
 */
using UnityEngine;

public class TestShadow : MonoBehaviour {
    GameObject mLight;
	// Use this for initialization
	void Start () {
        mLight = GameObject.Find("Directional Light");
        mat = GetComponent<SkinnedMeshRenderer>().material;
        // GetComponentInParent checks this object first, so the ground height is this object's own
        // y at Start.
        GroundAxisY = GetComponentInParent<Transform>().position.y;
    }

    Material mat { get; set; }
    
    public float GroundAxisY;
    // Update is called once per frame
    void Update () {
        Vector4 WorldPos = transform.position;
        Vector4 ShadowProjDir = mLight.transform.forward;
        mat.SetVector("_WorldPos", WorldPos);
        mat.SetVector("_ShadowProjDir", ShadowProjDir);
        mat.SetVector("_ShadowPlane", new Vector4(0, 1, 0, GroundAxisY - 0.03f));
        mat.SetVector("_ShadowFadeParams", new Vector4(0, 1.5f, 0.7f, 0));
        mat.SetFloat("_ShadowFalloff", 1.35f);
    }
}
