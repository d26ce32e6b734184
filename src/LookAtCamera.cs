using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    public bool IsBack;//是否反转朝向
	// Use this for initialization
	void Start ()
    {
        Vector3 cameraDir = (Camera.main.transform.position- this.transform.position).normalized;
        // Flattened so only the heading changes. The rotation is set once in Start and does not
        // follow the camera later.
        cameraDir.y = 0;
        cameraDir = IsBack ? -cameraDir : cameraDir;
        transform.rotation = Quaternion.LookRotation(cameraDir, transform.up);
    }
	
	// Update is called once per frame
	void Update ()
    {
        
    }
}
