/*
 * On start, turns the model about the vertical axis so it faces directly away from the camera.
 */
using UnityEngine;

public class YanWuAnimationCtrl : AnimationCtrl {

    public override void Start()
    {
        base.Start();

        Vector3 pos = Camera.main.transform.position - transform.position;
        pos.y = 0;
        transform.rotation = Quaternion.LookRotation(-pos.normalized, transform.up);
    }
    // Update is called once per frame
    void Update () {
		
	}
}
