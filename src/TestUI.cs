/*
 * Collects debug text in static fields and draws it on screen in OnGUI, only when GameManager
 * reports a develop build and IsShow is true. Log(string) appends each message as a line. A
 * message identical to the previous one adds " +1" instead of a new line. Lines longer than 50
 * characters are split once. ShowValue replaces a second text block, and the on-screen button
 * clears the log.
 */
using System;
using UnityEngine;

public class TestUI : MonoBehaviour
{
    private static string logInfo;
    private static string showValue;

    private static int logCount;
    public static bool IsShow = true;

    public static void Log(object a)
    {
        // a.ToString() throws NullReferenceException when a is null.
        Log(a.ToString());
    }

    public static void ShowValue(string sv)
    {
        showValue = sv;
    }
    static string lastMessage;
    public static void Log(string info)
    {
        // logInfo already ends with "\r\n" here, so " +1" appears at the start of the next line,
        // and it repeats for each duplicate.
        if (lastMessage == info)
        {
            logInfo += " +1";
            return;
        }

        lastMessage = info;

        char[] arr = info.ToCharArray();
        logCount += arr.Length;

        // Splits only once: a 70-character message becomes 50 + 20 characters, and a 120-character
        // one becomes 50 + 70.
        if (arr.Length > 50)
        {
            try
            {
                char[] arr1 = new char[50];
                Array.Copy(arr, 0, arr1, 0, 50);
                logInfo += new string(arr1) + "\r\n";
                char[] arr2 = new char[arr.Length - 50];
                Array.Copy(arr, 50, arr2, 0, arr.Length - 50);
                logInfo += new string(arr2) + "\r\n";
            }
            catch (Exception)
            {
                logInfo += info + "\r\n";
            }
        }
        else
        {
            logInfo += info + "\r\n";
        }
    }

    private void Start()
    {
    }

    private void OnGUI()
    {

        // Both checks run every OnGUI call, so switching IsShow hides or shows the text on the
        // next repaint.
        if (GameManager.Instance.DevelopBuild == false)
        {
            return;
        }
        if(!IsShow)
        {
            return;
        }
        GUIStyle style = new GUIStyle();
        style.normal.background = null;
        //设置文字颜色
        style.normal.textColor = new Color(1, 0, 0);
        style.fontSize = 30;

        //绘制Label
        GUI.Label(new Rect(0f, 0f, 800f, 800), logInfo, style);
        // ShowValue text is drawn separately to the right and is not affected by the clear button.
        GUI.Label(new Rect(900f, 100f, 300f, 600), showValue, style);

        // Clearing does not reset lastMessage, so repeating the last message still appends " +1".
        if (GUI.Button(new Rect(500f, 0f, 150f, 60f), "清空Log", style))
        {
            logInfo = string.Empty;
        }
    }
}
