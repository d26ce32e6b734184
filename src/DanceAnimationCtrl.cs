/*
 * Turns the model to face the main camera horizontally at start and can fire a randomly chosen
 * Animator parameter as a trigger.
 */
using UnityEngine;

public class DanceAnimationCtrl : AnimationCtrl {



	public override void Start () {
        base.Start();
        Vector3 dir = (Camera.main.transform.position - transform.position).normalized;
        // Zeroing y makes the model turn only about its vertical axis.
        dir.y = 0;
        transform.rotation = Quaternion.LookRotation(dir, transform.up);
    }

    public void RandomDance()
    {
        // Draws again by recursion until the name is not stop, so the controller needs at least
        // one other parameter.
        string clip = parameters[Random.Range(0, parameters.Length)].name;
        if (clip != "stop")
        {
            PlayOneClip(clip);
        }
        else
        {
            RandomDance();
        }
    }
}
