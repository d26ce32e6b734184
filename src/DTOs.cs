using System;

/// <summary>
/// json到C#的关系
/// </summary>
public class DTO_GameConfig
{
    /// <summary>
    /// Every field arrives as a string; GameConfig converts the numbers and loads the sounds.
    /// </summary>
    public string OperationType;
    public string PlayTime;
    public string TipText;
    public string TimeoutText;
    public string Count;
    public string Interval;
    public string FinishTimes ;
    public string SuccessProbability;
    public string FailText;
    public string SuccessText;
    public string SuccessTimes ;
    public string Url;
    public string SuccessSound;
    public string FailSound;
    public string TapSound;
    public string BGM;
    /// <summary>
    /// Holds a nested JSON text that is parsed again into DTO_OperationConfig.
    /// </summary>
    public string Operation;
}

[Serializable]
public class DTO_OperationConfig
{
    public string ModelName;
    public string Death;
    public string Standby;
    public string Move;
    public string Success;
    public string Fail;
    public string Life;
    public string Speed;
    public string Dodge;
    public string DeltaX;
    public string DeltaY;
    public string DeltaZ;
    public string ScaleX;
    public string ScaleY;
    public string ScaleZ;
} 

/// <summary>
/// 服务器返回的模型信息
/// </summary>
public class ARModelInfo_server
{
    /// <summary>
    /// mPath is the local folder of a downloaded model, empty when it is not downloaded; collect is
    /// "true" for a collected model. isDownLoad and isCollected are the app's own state.
    /// </summary>
    public string mId;
    public string mName;
    public string mPName;
    public string mVersion;
    public string dUrl;
    public string sUrl;
    public string mPath;
    public string collect;
    public bool isDownLoad;
    public bool isCollected;
}
