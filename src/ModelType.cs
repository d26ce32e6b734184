/// <summary>
/// Model category: id and display name, parsed from category JSON.
/// </summary>
public class ModelType
{
    public string mcId;
    public string mcName;
}
