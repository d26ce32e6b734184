/*
 * A text button that calls back with a stored code. SetInfo sets the label, the GameObject name,
 * the code and the callback, and widens the button to fit the label. Active and UnActive switch
 * between the highlighted and transparent styles.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_BannerButton : MonoBehaviour
{
    [SerializeField]
    RectTransform rect;
    private string myCode;

    [SerializeField]
    Text tex;
    Image image;

    System.Action<string> click;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(btnClick);
        // image is fetched here, so Active and UnActive need Awake to have run first.
        image = GetComponent<Image>();
    }

    public void SetInfo(string btnName, string btnCode, System.Action<string> act)
    {
        // Renames the GameObject as well as setting the label.
        name = btnName;
        tex.text = btnName;
        myCode = btnCode;
        click = act;
        //设置大小,+2是留空格位置
        int size = btnName.Trim().ToCharArray().Length;
        rect.sizeDelta = new Vector2(tex.fontSize * (size + 2), rect.sizeDelta.y);
    }

    public void Active()
    {
        image.color = Color.white;
        tex.color = Color.black;
    }

    public void UnActive()
    {
        image.color = new Color(1, 1, 1, 0);
        tex.color = Color.white;
    }

    private void btnClick()
    {
        if (click != null)
        {
            click(myCode);
        }
    }
}
