/// <summary>
/// 引导界面. ItemName, when set, names the picture item that the next guide step points at.
/// </summary>
public class GuideWindow : GuideWindowBase
{
    public string ItemName;
}
