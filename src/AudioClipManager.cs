using BraleVel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class AudioClipManager
{
    static Dictionary<string, AudioClip> myCLips = new Dictionary<string, AudioClip>();

    public static void PlaySound(string path, bool isloop, System.Action<bool, AudioClip> callback)
    {
        TestUI.Log("播放了音效:"+path);
        AudioClip ac = myCLips.TryGet("file://" + path);
        if (ac == null)
        {
            ACoroutineManager.StartCoroutineTask(LoadSound(path, isloop, callback));
        }
        else
        {
            callback(isloop, ac);
        }
    }
    private static IEnumerator LoadSound(string filepath, bool isloop, System.Action<bool, AudioClip> callback)
    {
        filepath = "file://" + filepath;
        char[] temp = filepath.ToCharArray();
        // The last character picks the decoder: a path ending in 'v', such as a .wav file, loads
        // as WAV, and anything else, such as .mp3, loads as MPEG.
        using (UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip(filepath, (temp[temp.Length - 1] == 'v') ? (AudioType.WAV) : (AudioType.MPEG)))
        {
            yield return uwr.SendWebRequest();
            if (uwr.isNetworkError)
            {
                TestUI.Log(uwr.error);
                Debug.LogError(uwr.error);
            }
            else
            {
                AudioClip ac = DownloadHandlerAudioClip.GetContent(uwr);
                // The same path may have been loaded twice at the same time; the later clip is kept.
                myCLips[filepath] = ac;
                callback(isloop, ac);
            }
        }
    }
}
