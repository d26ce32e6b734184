/*
 * Keeps one persistent audio object that plays background music and short effects from the
 * AudioSources on its GameObject. Source 0 is kept for looping music, and sources from index 1 up
 * serve effects. Music comes either from a clip or from a file loaded by LoadMusic, and hasBGM
 * records whether a clip is in place, so PlayBGM does nothing before one is. Effects play with a
 * given clip through PlaySound, or by type through PlayOneShot, which maps the type to one of the
 * clip properties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
public class AudioPlayer : MonoBehaviour
{
    //0:播放背景音乐 1：播放点击等音效
    AudioSource[] audioSource;
    public static AudioPlayer Instance;
    public AudioClip BGM { get; set; }
    public AudioClip OnTap { get;set; }
    public AudioClip OnHit { get; set; }
    public AudioClip OnGameSuccess { get; set; }
    public AudioClip OnGameFail { get; set; }

    void Awake()
    {
        // A second copy, such as one from a reloaded scene, destroys itself so the first instance
        // and its sources stay in charge across scenes.
        if (Instance != null)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }
        Instance = this;
        audioSource = GetComponents<AudioSource>();
        audioSource[0].playOnAwake = false;
        audioSource[0].loop = true;
        GameObject.DontDestroyOnLoad(this.gameObject);
    }
    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="fileFullPath"></param>
    public void SetBGM(string fileFullPath)
    {
        // A missing file starts no load, leaving the current music and hasBGM untouched.
        if (BraleVel.FileTools.CheckFile(fileFullPath))
        {
            StartCoroutine(LoadMusic(fileFullPath, audioSource[0]));
        }
      
    }
    /// <summary>
    /// 设置背景音量
    /// </summary>
    /// <param name="v"></param>
    public void SetBGMVolume(float v)
    {
        audioSource[0].volume = v;
    }

    public void SetBGM(AudioClip clip)
    {
        audioSource[0].clip = clip;
        hasBGM = true;
        PlayBGM();
    }
    private bool hasBGM;

    /// <summary>
    /// 播放背景音乐
    /// </summary>
    public void PlayBGM()
    {
        if (!hasBGM)
        {
            return;
        }
        TestUI.Log("播放了音乐");
        audioSource[0].Play();
    }
    /// <summary>
    /// 停止背景音乐
    /// </summary>
    public void StopBGM()
    {
        TestUI.Log("停止了音乐");
        audioSource[0].Stop();
    }
    /// <summary>
    /// 播放点击音效
    /// </summary>
    public void PlaySound(bool isLoop,AudioClip ac)
    {
        // This always uses source 1, so a sound started here replaces whatever that source was
        // playing.
        audioSource[1].loop = isLoop;
        audioSource[1].clip = ac;
        audioSource[1].Play();
    }
    /// <summary>
    /// 播放点击音效
    /// </summary>
    public void PlayOneShot(SoundType sType)
    {
        // Takes the first idle effect source; when every one is busy, the sound is dropped rather
        // than cutting another off.
        for (int i = 1; i < audioSource.Length; i++)
        {
            if (!audioSource[i].isPlaying)
            {
                audioSource[i].clip = GetClip(sType);
                audioSource[i].Play();
                break;
            }
        }
    }
    private AudioClip GetClip(SoundType sType)
    {
        switch (sType)
        {

            case SoundType.BGM:
                return BGM;
            case SoundType.OnTap:
                return OnTap;
            case SoundType.OnHit:
                return OnHit;
            case SoundType.GameSuccess:
                return OnGameSuccess;

            case SoundType.GameFail:
                return OnGameFail;
            default:
                return OnTap;
        }

    }
    //加载资源  
    IEnumerator LoadMusic(string filepath,AudioSource aSource)
    {
        filepath = "file://" + filepath;
        char[] temp = filepath.ToCharArray();
        using (UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip(filepath, (temp[temp.Length-1]=='v')?(AudioType.WAV): (AudioType.MPEG)))
        {
            yield return uwr.SendWebRequest();
            if (uwr.isNetworkError)
            {
                // hasBGM follows the load result, so PlayBGM stays silent after a failed load.
                hasBGM = false;
                Debug.LogError(uwr.error);
            }
            else
            {
                hasBGM = true;
                aSource.clip = DownloadHandlerAudioClip.GetContent(uwr);
                aSource.Play();
            }
        }
    }

}

/// <summary>
/// 音效类型
/// </summary>
public enum SoundType
{
    BGM,
    OnTap,
    OnHit,
    GameSuccess,
    GameFail
}
