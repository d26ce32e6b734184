/*
 * When an on-screen button is pressed, plays testVideo.mp4 from persistent data through this
 * object's VideoPlayer and logs each step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
public class TestVideoPlayer : MonoBehaviour {
    private VideoPlayer player;
    [SerializeField]
    RawImage img;
    // Use this for initialization
    void Start () {
        player = GetComponent<VideoPlayer>();
    }
    private void OnGUI()
    {
        if (GUI.Button(new Rect(300,200,120,30),"播放视频！"))
        {
            test();
        }
    }
    void test()
    {
        player.url = Application.persistentDataPath + "/testVideo.mp4";
        TestUI.Log("开始播放！" + Application.persistentDataPath + "/testVideo.mp4");
        TestUI.Log("播放：1");
        // The catch only sees exceptions thrown while Play is called; problems found later, during
        // preparation, are not caught here.
        try
        {
            TestUI.Log("播放：2");
            player.Play();
            TestUI.Log("播放：3");
        }
        catch (System.Exception e)
        {
            TestUI.Log(e.Message);
        }
    }
	// Update is called once per frame
	void Update () {
		
	}
}
