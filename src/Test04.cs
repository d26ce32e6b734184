/*
 * Plays a serialized animation clip in a loop on this object's Animation component two seconds
 * after Start. It can also list the names of the clips that component holds.
 */
using UnityEngine;


public class Test04 : MonoBehaviour
{

    Animation anima;
    AnimationClip[] clips;

    [SerializeField]
    private AnimationClip clip;

    // Use this for initialization
    void Start()
    {
        anima = GetComponent<Animation>();
        Debug.Log(anima.GetClipCount());
        Invoke("PlayMove", 2);

    }
    public void PlayMove()
    {
        anima.clip = clip;
        Debug.Log(anima.clip.name);
        anima.wrapMode = WrapMode.Loop;
        anima.Play();
    }

    public void Test()
    {
        Animation anim = this.gameObject.GetComponent<Animation>();
        Debug.Log("Ani:" + anim.GetClipCount());
        int i = 0;
        string[] aniName = new string[anim.GetClipCount()];
        // Enumerating an Animation yields one AnimationState per clip, so the array sized by
        // GetClipCount fills exactly.
        foreach (AnimationState state in anim)
        {
            aniName[i++] = state.name;
            Debug.Log(aniName[i - 1]);
        }
    }


    // Update is called once per frame
    void Update()
    {

    }
}
