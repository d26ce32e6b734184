/*
 * Turns the all-string DTO_GameConfig into typed game settings: text fields are copied, numeric
 * fields are parsed through UnityHelper, and the nested Operation JSON is parsed into an
 * OperationConfig. The four audio clips are loaded from local files by coroutines started in the
 * constructor. Each clip is stored and handed to AudioPlayer only when its load finishes, so the
 * audio fields stay null until then, and the loads may finish in any order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class GameConfig
{

    /// <summary>
    /// 操作类别："视线追踪","语音","抓捕","重力","重力眼动","抓捕重力"
    /// </summary>
    public string OperationType;
    /// <summary>
    /// 最大游戏时间
    /// </summary>
    public int PlayTime;
    /// <summary>
    /// 游戏提示语
    /// </summary>
    public string TipText;
    /// <summary>
    /// 超时提示语
    /// </summary>
    public string TimeoutText;
    /// <summary>
    /// 动物出现次数
    /// </summary>
    public int Count;
    /// <summary>
    /// 动物出现时间间隔
    /// </summary>
    public float Interval;
    /// <summary>
    /// 计算次数达到几次时结束
    /// </summary>
    public int FinishTimes;
    /// <summary>
    /// 成功率达标
    /// </summary>
    public int SuccessProbability;
    /// <summary>
    /// 游戏失败提示
    /// </summary>
    public string FailText;
    /// <summary>
    /// 游戏成功奖励
    /// </summary>
    public string SuccessText;
    /// <summary>
    /// 成功达到的次数
    /// </summary>
    public int SuccessTimes;
    /// <summary>
    /// 商城地址
    /// </summary>
    public string Url;

    /// <summary>
    /// 成功音频
    /// </summary>
    public AudioClip SuccessSound;
    /// <summary>
    /// 失败音频
    /// </summary>
    public AudioClip FailSound;
    /// <summary>
    /// 点击音频
    /// </summary>
    public AudioClip TapSound;
    /// <summary>
    /// 游戏背景音乐
    /// </summary>
    public AudioClip BGM;


    public OperationConfig Operation;

    /// <summary>
    /// path is joined directly to each sound file name with no separator added, so it must already
    /// end with one, e.g. "/data/game/" + "bgm.mp3".
    /// </summary>
    public GameConfig(DTO_GameConfig dto, string path)
    {

        OperationType = dto.OperationType;
        TipText = dto.TipText;
        TimeoutText = dto.TimeoutText;
        FailText = dto.FailText;
        SuccessText = dto.SuccessText;
        Url = dto.Url;

        Count = UnityHelper.ToInt32(dto.Count);
        Interval = UnityHelper.ToFloat(dto.Interval);
        PlayTime = UnityHelper.ToInt32(dto.PlayTime);
        SuccessProbability = UnityHelper.ToInt32(dto.SuccessProbability);
        SuccessTimes = UnityHelper.ToInt32(dto.SuccessTimes);
        FinishTimes = UnityHelper.ToInt32(dto.FinishTimes);

        // The coroutine only starts here and the constructor returns at once; FailSound and
        // AudioPlayer.OnGameFail are set later by this callback, and never if the load fails.
        ACoroutineManager.StartCoroutineTask(LoadMusic(path + dto.FailSound, (ac) =>
        {
            FailSound = ac;
            AudioPlayer.Instance.OnGameFail = FailSound;
        }));
        ACoroutineManager.StartCoroutineTask(LoadMusic(path + dto.SuccessSound, (ac) =>
        {
            SuccessSound = ac;
            AudioPlayer.Instance.OnGameSuccess = SuccessSound;
        }));
        ACoroutineManager.StartCoroutineTask(LoadMusic(path + dto.TapSound, (ac) =>
        {
            TapSound = ac;
            AudioPlayer.Instance.OnTap = TapSound;
        }));
        ACoroutineManager.StartCoroutineTask(LoadMusic(path + dto.BGM, (ac) =>
        {
            BGM = ac;
            AudioPlayer.Instance.SetBGM(BGM);
        }));

        // dto.Operation holds a JSON string of its own. When parsing it yields null, Operation is
        // left null.
        DTO_OperationConfig oDTO = JsonUtility.FromJson<DTO_OperationConfig>(dto.Operation);

        if (oDTO != null)
        {
            Operation = new OperationConfig(oDTO);
        }
    }

    /// <summary>
    /// Leaves every field at its default; no audio is loaded and Operation stays null.
    /// </summary>
    public GameConfig()
    {
    }

    IEnumerator LoadMusic(string filepath, System.Action<AudioClip> callback)
    {
        filepath = "file://" + filepath;
        char[] temp = filepath.ToCharArray();
        // The audio type is chosen from the last character only: "tap.wav" ends in 'v' and loads
        // as WAV, while "tap.mp3" or any other ending loads as MPEG.
        using (UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip(filepath, temp[temp.Length - 1] == 'v' ? AudioType.WAV : AudioType.MPEG))
        {
            yield return uwr.SendWebRequest();
            // On a network error the error is logged and the callback is never called, so the
            // matching clip field stays unset.
            if (uwr.isNetworkError)
                Debug.LogError(uwr.error);
            else
                callback(DownloadHandlerAudioClip.GetContent(uwr));
        }
    }
}
