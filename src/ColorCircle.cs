/*
 * Lets the user drag a UI handle inside a width by height area and tells getPos subscribers where
 * it ended up. OnDrag moves the handle to the pointer, clamps its anchored position to 0..width-1
 * and 0..height-1, and then raises getPos. setShowColor raises getPos again with the current spot.
 * rt is set in Start, so both methods need Start to have run first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ColorCircle : MonoBehaviour, IDragHandler
{
    RectTransform rt;
    public int width = 256;
    public int height = 256;
    public delegate void RetureTextuePosition(Vector2 pos);
    //声名一个RetureTextuePosition类型的委托
    public event RetureTextuePosition getPos;


    void Start()
    {
        rt = GetComponent<RectTransform>();
    }

    void Update()
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 globalMousePos;
        // If the pointer cannot be mapped onto the handle's plane, the handle stays put but is
        // still clamped and reported.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out globalMousePos))
        {
            rt.position = globalMousePos;
        }
        if (rt.anchoredPosition.x <= 0)
        {
            rt.anchoredPosition = new Vector2(0, rt.anchoredPosition.y);
        }
        if (rt.anchoredPosition.y <= 0)
        {
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 0);
        }
        // With the default 256, an anchored x of 300 becomes 255 and -4 becomes 0.
        if (rt.anchoredPosition.x >= width - 1)
        {
            rt.anchoredPosition = new Vector2(width - 1, rt.anchoredPosition.y);
        }
        if (rt.anchoredPosition.y >= height - 1)
        {
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, height - 1);
        }
        getPos(rt.anchoredPosition);
    }

    public void setShowColor()
    {
        getPos(rt.anchoredPosition);

    }
}
