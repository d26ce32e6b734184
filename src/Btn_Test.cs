/*
 * Clicking the button on the same object captures a 1080x1920 image from the main camera, passes
 * it to ScreenShotTools.SaveTextureJpg with the name test2, and shows it in the serialized image.
 * The click listener is only added in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using LitJson;

public class Btn_Test : MonoBehaviour
{
    Button btn;
    [SerializeField]
    private Image ima;
    // Use this for initialization
    void Start()
    {
        btn = GetComponent<Button>();
        btn.onClick.AddListener(Test);
    }

    public void Test()
    {
        string filePath = Application.persistentDataPath + "/test1" + ".png";

        Texture2D screenShot = ScreenShotTools.CaptureScreen(Camera.main, new Rect(0, 0, 1080, 1920));
        ScreenShotTools.SaveTextureJpg(screenShot, Application.persistentDataPath, "test2");
        // The sprite rect is the same as the capture rect, so the whole captured texture becomes
        // the sprite, pivoted at its centre.
        Sprite newSprite = Sprite.Create(screenShot, new Rect(0, 0, 1080, 1920), new Vector2(.5f, .5f));
        ima.sprite = newSprite;
    }

   
    void CaptureScreenOver(string filePath, Texture2D tex2d)
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
