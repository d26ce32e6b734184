using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadModelTools
{

    public void GetModelFromUrl(string url, Action<GameObject> callBack)
    {
        ACoroutineManager.StartCoroutineTask(LoadFileAsync(url, callBack));
    }

    IEnumerator LoadFileAsync(string modelUrl, Action<GameObject> callBack)
    {
        AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(modelUrl);
        yield return request;
        AssetBundle ab = request.assetBundle;
        // obj is null when the main asset is not a GameObject, and the callback then gets null.
        GameObject obj = ab.mainAsset as GameObject;

        callBack(obj);

        TestUI.Log("加载了模型:"+ ab.mainAsset.name);
        // false unloads the bundle but keeps objects already loaded from it.
        ab.Unload(false);
    }
}
