/*
 * In local runs only, the button sends the typed text to SDKManager.sendSceneId, which loads that
 * build scene. Inside the host app the object destroys itself at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class Test_GameStart : MonoBehaviour
{
    public InputField input;
    public Button btn;
    public string TargetSceneId = "1";
    public float waiteTime = 1;
    // Use this for initialization
    void Start()
    {
        if (GameManager.Instance.ToEldeTix)
        {
            Destroy(gameObject);
        }
        else
        {
            btn.onClick.AddListener(GameStart);
        }
    }

    public void GameStart()
    {
        SDKManager.Instance.sendSceneId(input.text);
    }
    // Update is called once per frame
    void Update()
    {

    }
}
