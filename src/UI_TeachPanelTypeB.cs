using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial panel that uses only the base panel behavior.
/// </summary>
public class UI_TeachPanelTypeB : UI_BasePanel
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
