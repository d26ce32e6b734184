using UnityEngine;
using UnityEngine.UI;



public class Test111 : MonoBehaviour
{

    [SerializeField] Image imge;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void test()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {

        Debug.Log("1");

        int width = source.width;
        int height = source.height;

        // The previous frame's sprite and texture are released before new ones replace them.
        if (imge.sprite != null)
        {
            Destroy(imge.sprite.texture);
            Destroy(imge.sprite);
        }
        Texture2D image = new Texture2D( width, height, TextureFormat.ARGB32, false );
        // ReadPixels copies from the active RenderTexture, so source must be made active first.
        RenderTexture.active = source;
        image.ReadPixels(new Rect(0,0,width,height),0,0);
        // Without Apply, the read pixels never reach the GPU and the sprite shows stale contents.
        image.Apply();
        // Pivot 0.5,0.5 centres the sprite.
        imge.sprite = Sprite.Create(image,new Rect(0,0,image.width,image.height),new Vector2(0.5f,0.5f));
        // The camera's image still goes on to the screen.
        Graphics.Blit(source, destination);

    }
}
