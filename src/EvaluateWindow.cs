/// <summary>
/// Asks the player to rate the game; the button closes it.
/// </summary>
public class EvaluateWindow : UIWindowBase
{
    public override void OnInit()
    {
        base.OnInit();
        GetButton("CloseBtn").onClick.AddListener(CloseThisWindow);
    }
}
