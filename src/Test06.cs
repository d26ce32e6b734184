/*
 * Adds images to the augmented-image database of ARCore's cached session config from three
 * on-screen buttons. The first converts the serialized texture to RGBA32, adds it and shows it in
 * the serialized Image. The second downloads an image, converts and shows it, then adds it in
 * SetTex. The third loads every asset from a bundle file in persistent data and assigns each one
 * not named 1, 2 or 3 as the config's database. TextureToTexture2D is the shared step that turns
 * any Texture into a readable RGBA32 copy.
 */
using GoogleARCore;
using BraleVel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

using Object = UnityEngine.Object;
public class Test06 : MonoBehaviour
{

    [SerializeField]
    private ARCoreSession session;


    [SerializeField]
    private GameObject ArGenerators;
    public Texture2D dddd;
    public AugmentedImageDatabase aid;
    private void Awake()
    {
    }
    private void OnGUI()
    {
        if (GUI.Button(new Rect(100, 100, 100, 100), "ka"))
        {
            test();
        }
        if (GUI.Button(new Rect(100, 300, 100, 100), "ka2222"))
        {
            StartCoroutine(GetTexture2D("https://timgsa.baidu.com/timg?image&quality=80&size=b9999_10000&sec=1547211492977&di=48317ad7743b7816efa280c8d17967e8&imgtype=0&src=http%3A%2F%2Fimg1.178.com%2Fd3%2F201706%2F291409964652%2F291411289107.jpg", SetTex));
        }
        if (GUI.Button(new Rect(300, 100, 100, 100), "ka3333"))
        {
            StartCoroutine("GetConfig");
        }
    }

    IEnumerator GetConfig()
    {

        string url = Application.persistentDataPath + "/mydatabase.lk";
        TestUI.Log(url);
        AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(url);
       yield return request;
      AssetBundle assetBd = request.assetBundle;
        
        TestUI.Log("bundle name:" + assetBd.name);
        


        
        Object[] objs = assetBd.LoadAllAssets();
        TestUI.Log("loaded success! Time:" + Time.time);
        foreach (Object item in objs)
        {
            TestUI.Log(item.name);
            if (item.name == "1" || item.name == "2" || item.name == "3")
            {
                continue;
            }
            // Each remaining asset overwrites the previous assignment, so the last one in the
            // bundle's order ends up as the database.
            AugmentedImageDatabase database = item as AugmentedImageDatabase;
            GoogleARCoreInternal.ARCoreAndroidLifecycleManager.Instance.m_CachedConfig.AugmentedImageDatabase = database;

            TestUI.Log("难道要成功?");
        } 
        // Unload(false) frees the bundle but leaves the loaded assets, including the assigned
        // database, alive.
        assetBd.Unload(false);
    }
    void test()
    {
        dddd = TextureToTexture2D(dddd);


        //下面这两句是最主要的
        int tindex = GoogleARCoreInternal.ARCoreAndroidLifecycleManager.Instance.m_CachedConfig.AugmentedImageDatabase.AddImage("测试1", dddd);

        ima.sprite= Sprite.Create(dddd, new Rect(0, 0, dddd.width, dddd.height), new Vector2(0.5f, 0.5f));
        TestUI.Log( "测试1:" + tindex);
    }
    void SetTex(Texture2D tex)
    {
        //下面这两句是最主要的
        int tindex = GoogleARCoreInternal.ARCoreAndroidLifecycleManager.Instance.m_CachedConfig.AugmentedImageDatabase.AddImage("测试2", tex);

        TestUI.Log("测试2:" + tindex);
    }
    IEnumerator GetTexture2D(string url, System.Action<Texture2D> cb)
    {
        var www = new WWW(url);
        yield return www;

        Texture2D tex = www.texture;
        www.Dispose();
        TestUI.Log(tex.format);
        tex = TextureToTexture2D(tex);
        currentTex = tex;
        ima.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        if (cb != null)
        {
            cb(tex);
        }
    }

    Texture2D currentTex;
    Texture2D TextureToTexture2D(Texture texture)
    {
        Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
        // The active render texture is saved here and restored below, because ReadPixels reads
        // from whatever is active.
        RenderTexture currentRT = RenderTexture.active;
        // Blitting through a temporary render texture lets the copy work even when the source is
        // not readable on the CPU, and it converts the result to RGBA32.
        RenderTexture renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 32);
        Graphics.Blit(texture, renderTexture);

        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        // Apply uploads the pixels read back into the new texture.
        texture2D.Apply();

        RenderTexture.active = currentRT;
        RenderTexture.ReleaseTemporary(renderTexture);
        return texture2D;
    }
    [SerializeField]
    Image ima;
    void Update()
    {

    }

 

}
