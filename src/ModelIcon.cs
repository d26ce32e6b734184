/// <summary>
/// 模型图标
/// </summary>
public class ModelIcon
{
    /// <summary>
    /// Plain data for one model icon in the list.
    /// </summary>
    public string ModelId;
    public string SpriteUrl;
    public bool isDownloaded;
}
