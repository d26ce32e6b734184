/*
 * Holds app-wide switches in one instance that is kept across scenes. The switches say whether the
 * app runs inside a host app, whether the photo teaching prompt shows, and whether debug UI is on.
 * Other classes read them through Instance.
 */
using System.Net.Mime;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Security.Cryptography;
using GoogleARCore;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// game manager 这个类保存全局的发布和调试开关
    /// </summary>
    public static GameManager Instance;

    [Header("是否发布给宿主应用使用")]
    public bool ToEldeTix;
    [HideInInspector]
    public bool ShotTeachPanel;//是否显示拍照教学提示
    [Header("是否显示调试UI")]
    public bool DevelopBuild = true;
    void Awake()
    {
        // A duplicate from a later scene load destroys itself, so the first instance keeps its
        // flag values.
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            ShotTeachPanel = false;
            DontDestroyOnLoad(gameObject);
        }
    }
    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Waits for the ARCore APK availability check to complete, then logs its result.
    /// </summary>
    public IEnumerable Test()
    {
        AsyncTask<ApkAvailabilityStatus> apkCheck = Session.CheckApkAvailability();
        yield return apkCheck.WaitForCompletion();
        TestUI.Log(apkCheck.Result);

    }

    private void OnDestroy()
    {
        ShotTeachPanel = false;
    }
    // Update is called once per frame
    void Update()
    {
    }


}
