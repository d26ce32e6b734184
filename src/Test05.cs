/*
 * Draws a freehand line with a LineRenderer while the Fire1 button is held. Each frame it adds the
 * pointer's world position if the pointer has moved far enough.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public partial class Test05 : MonoBehaviour, IPointerDownHandler, IPointerUpHandler{

    public LineRenderer _lineR;
    private List<Vector3> points;
    private Vector3 lastpoint;

	// Use this for initialization
	void Start () {
        points = new List<Vector3>();
        _lineR.material.SetColor("_EmisColor", Color.white);
    }

    //手指按下，开始绘画鼠标点下

    
    private bool draw;
    // Update is called once per frame
    void Update()
    {
        if (Input.GetButton("Fire1"))
        {
            // The z of 2 places each point two world units in front of the main camera.
            Vector3 mousepos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 2));
            if (Vector3.Distance(mousepos, lastpoint) > 0.01f)
            {
                AddPoint(mousepos);
                lastpoint = mousepos;
            }
        }
    }

    void AddPoint(Vector3 point)
    {
        points.Add(point);
        // Positions are only handed to the renderer once there are two points, the fewest a line
        // needs.
        if (points.Count >= 2)
        {
            _lineR.positionCount = points.Count;
            _lineR.SetPositions(points.ToArray());
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        draw = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        draw = false;
    }
}
