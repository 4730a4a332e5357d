/// <summary>
/// The guide's window. ItemName, when set, names the picture item that the next guide step
/// points at.
/// </summary>
public class GuideWindow : GuideWindowBase
{
    public string ItemName;
}
