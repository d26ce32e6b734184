/*
 * Base for panels shown and hidden by toggling their GameObject. OnEnter activates the object and
 * then raises onEnterEvent. OnExit raises onExitEvent and then deactivates. Start wires Btn_Exit
 * to OnExit, so subclasses that replace Start without calling it lose that wiring.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UI_BasePanel : MonoBehaviour
{
    public Button Btn_Exit;
    public Action onEnterEvent;
    public Action onExitEvent;

    // Start is called before the first frame update
    public virtual void Start()
    {
        if (Btn_Exit != null)
        {
            Btn_Exit.onClick.AddListener(OnExit);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public virtual void OnEnter()
    {
        gameObject.SetActive(true);
        // The event fires after activation, so handlers see the panel as active.
        if(onEnterEvent!=null)
        {
            onEnterEvent();
        }
    }

    public virtual void OnExit()
    {
        // Raised while the panel is still active, before it is hidden.
        if (onExitEvent != null)
        {
            onExitEvent();
        }
        gameObject.SetActive(false);
    }
}
