/// <summary>
/// Window whose open and refresh handlers are empty, adding no behaviour.
/// </summary>
public class NetDataLoadingWindow : UIWindowBase
{
    public override void OnOpen()
    {

    }
    public override void OnRefresh()
    {

    }
}
