using UnityEngine;

/// <summary>
/// All fields are strings so that LitJson maps them from the config text; empty strings mean the
/// value is not set.
/// </summary>
public class LKARConfig
{
    public string GameName;//游戏名称
    public string GameType;
    public string StartTime;//活动开始时间
    public string EndTime;//活动结束时间
    public string ModelInfos;//模型信息
    public string ImageInfos;//图片信息
    public string BGMUrl;//背景音乐文件名，需要带上格式后缀
    public string AutoClear;
    public string ShowTeachPanel;//是否展示教学界面
}

public class LKScaneImageInfo
{
    public string ImageFileName;
    public string ModelId;
    public string IsHorizontal;
    public string ModelCount;
    public string MoveAxis;
    public string MoveTime;
}

public class LKARModelInfo
{
    public string ModelID;
    public string ModelName;//模型名称 关联模型信息的txt文件 还有protab
    public string ModelIconUrl;
    public string Title;
    public string Info;
    public string MyBGMUrl;//背景音乐的名称 需要带后缀
    public string Scale;//模型的大小
    public string MinScale;// 模型缩放的最小值
    public string MaxScale;// 模型缩放的最大值
    public string DefaultAnimation;//默认播放的动画
    public string AnimationPlane;//在平面上出现播放的动画 ,没有的话 播放DefaultAnimation
    public string AnimationImage;//图片识别播放的动画 ,没有的话 播放DefaultAnimation
    public string Anima_OnTap;//点击播放的动画 ,没有的话 播放DefaultAnimation
    public string Anima_OnDoubleTap;//双击播放的动画 ,没有的话 播放DefaultAnimation
    /// <summary>
    /// A model is loaded for plane placement only when this field is exactly "true".
    /// </summary>
    public string ScanPlane;//是否是平面扫描的
}
