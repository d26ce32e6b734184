using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two layouts: dialog01 with confirm and cancel, and dialog02 for errors with confirm only.
/// </summary>
public class UI_DialogPanel : UI_BasePanel
{
    [SerializeField]
    private Image dialog01;
    [SerializeField]
    private Image dialog02;
    [SerializeField]
    private Text tex01;
    [SerializeField]
    private Text tex02;
    [SerializeField]
    private Button d01_confirm;
    [SerializeField]
    private Button d01_cancel;
    [SerializeField]
    private Button d02_confirm;

    private System.Action CB;

    // Start is called before the first frame update
    void Start()
    {
        d01_confirm.onClick.AddListener(DisposeCb);
        // Cancel closes without running the callback, so CB stays set until the next Show call
        // replaces it.
        d01_cancel.onClick.AddListener(OnExit);
        d02_confirm.onClick.AddListener(DisposeCb);
    }

    private void DisposeCb()
    {
        // CB is cleared so it fires at most once, and the panel closes before it runs, so a callback
        // may show this panel again. The panel closes whether or not a callback was set.
        System.Action cb = CB;
        CB = null;
        OnExit();
        if (cb != null)
        {
            cb();
        }
    }

    public void ShowDialog(string info, System.Action callback)
    {
        dialog01.gameObject.SetActive(true);
        tex01.text = info;
        CB = callback;
        dialog02.gameObject.SetActive(false);
        OnEnter();
    }

    public void ShowError(string info, System.Action callback = null)
    {
        dialog01.gameObject.SetActive(false);
        dialog02.gameObject.SetActive(true);
        tex02.text = info;
        // With no callback, confirming the error only closes the panel.
        CB = callback;
        OnEnter();
    }

    public override void OnEnter()
    {
        base.OnEnter();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
