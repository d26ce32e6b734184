using UnityEngine;

public class RobotAnimationCtrl : AnimationCtrl {

    // Use this for initialization
    public override void Start () {
        base.Start();

        // y is zeroed so the model turns toward the camera but stays upright.
        Vector3 dir = Camera.main.transform.position - transform.position;
        dir.y = 0;
        transform.rotation = Quaternion.LookRotation(dir.normalized, transform.up);
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
