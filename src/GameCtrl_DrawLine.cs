/*
 * Draws free-hand lines in world space from mouse or touch input. Each Fire1 press that is not
 * over UI makes a new LineRenderer from linePrefab in the current LineColor. While the button is
 * held, pointer positions are placed Depth in front of the main camera and added to the stroke.
 * myLines keeps every stroke in order, so strokes can be undone one at a time or all cleared.
 * LineColor follows the ColorCircle handle through a palette lookup that Start subscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class GameCtrl_DrawLine : MonoBehaviour
{
    bool m_IsQuitting;
    public static GameCtrl_DrawLine Instance;
    /// <summary>
    /// 深度
    /// </summary>
    public float Depth = 2f;
    public float Smooth = 0.01f;

    List<LineRenderer> myLines;
    [SerializeField]
    GameObject linePrefab;
    [SerializeField]
    ColorCircle colorCircle;
    LineRenderer currentRenderer;
    List<Vector3> points;
    Vector3 lastPoint;

    /// <summary>
    /// 能否绘制
    /// </summary>
    public bool Draw { get; set; }

    public Color LineColor { get; set; }

    private void Awake()
    {
        Instance = this;
        LineColor = Color.white;
        myLines = new List<LineRenderer>();
    }

    void Start()
    {
        RecordCtrl.Instance.ShowButton();
        // The handle's spot on the palette (0..width-1, 0..height-1) picks the colour of the picture under it.
        Texture2D palette = colorCircle.transform.parent.GetComponent<Image>().sprite.texture;
        // A handle at (128, 64) with a width and height of 256, over a 512 by 512 texture, samples
        // pixel (256, 128).
        colorCircle.getPos += pos => LineColor = palette.GetPixel((int)(pos.x * palette.width / colorCircle.width), (int)(pos.y * palette.height / colorCircle.height));
    }

    void Update()
    {
        if (Input.GetButtonDown("Fire1"))
        {
            OnDrawLineBegin();
        }
        if (Input.GetButton("Fire1") && Draw)
        {
            OnDrawing(Input.mousePosition);
        }
        if (Input.GetButtonUp("Fire1"))
        {
            OnDrawLineEnd();
        }
    }
    /// <summary>
    /// 当开始画线时
    /// </summary>
    public void OnDrawLineBegin()
    {
        // A press that starts on UI makes no line, and Draw stays false, so OnDrawing adds
        // nothing.
        if (ClickIsOverUI.Instance.IsPointerOverUIObject(Input.GetTouch(0).position))
            return;
        Draw = true;
        points = new List<Vector3>();
        GameObject obj = GameObject.Instantiate(linePrefab);
        currentRenderer = obj.GetComponent<LineRenderer>();
        // Using material gives each renderer its own material copy, so recolouring later strokes
        // leaves earlier ones unchanged.
        currentRenderer.material.SetColor("_EmisColor", LineColor);
        myLines.Add(currentRenderer);
    }

    /// <summary>
    /// 当画线进行
    /// </summary>
    public void OnDrawing(Vector2 input)
    {
        if (currentRenderer != null)
        {
            Vector3 currentPos = Camera.main.ScreenToWorldPoint(new Vector3(input.x, input.y, Depth));
            // Points closer than Smooth (0.01 by default) to the last kept point are dropped,
            // which thins the stroke.
            if (Vector3.Distance(currentPos, lastPoint) >= Smooth)
            {
                points.Add(currentPos);
                lastPoint = currentPos;
                // A LineRenderer needs two positions to show a segment, so the first point is only
                // stored.
                if (points.Count >= 2)
                {
                    currentRenderer.positionCount = points.Count;
                    currentRenderer.SetPositions(points.ToArray());
                }
            }
        }
    }

    /// <summary>
    /// 当画线结束
    /// </summary>
    public void OnDrawLineEnd()
    {
        Draw = false;
        // Clearing currentRenderer stops OnDrawing from extending the finished stroke, which stays
        // in myLines.
        currentRenderer = null;
        lastPoint = Vector3.zero;
    }

    public void DeleteLastLine()
    {
        if (myLines.Count == 0)
            return;
        // Strokes are removed newest first, since myLines is in creation order.
        LineRenderer line = myLines[myLines.Count - 1];
        Destroy(line.gameObject);
        myLines.RemoveAt(myLines.Count - 1);
    }

    public void DeleteAllLine()
    {
        if (myLines.Count == 0)
            return;
        for (int i = 0; i < myLines.Count; i++)
        {
            Destroy(myLines[i].gameObject);
        }
        myLines.Clear();
    }
}
