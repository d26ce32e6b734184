/*
 * Keeps one instance across scenes that routes messages to a dialog panel, using its error view or
 * its normal view. Log always uses the error view.
 */
using UnityEngine;

public class ExceptionLog : MonoBehaviour
{
    [SerializeField]
    private UI_DialogPanel dialogPanel;

    public static ExceptionLog Instance;
    void Awake()
    {
        // A copy arriving with a later scene destroys itself, so Instance keeps the first one.
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void Log(string info)
    {
        ShowDialogPanel(true, info);
    }

    public void ShowDialogPanel(bool isError, string info, System.Action callback = null)
    {
        if (isError)
        {
            dialogPanel.ShowError(info, callback);
        }
        else
        {
            dialogPanel.ShowDialog(info, callback);
        }
    }
}
