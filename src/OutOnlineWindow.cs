/*
 * Confirmation dialog: the false button just closes it, while the true button calls OutOnline on
 * the player status singleton and then closes.
 */
using UnityEngine;
public class OutOnlineWindow : UIWindowBase
{
    public override void OnInit()
    {

        base.OnInit();
        GetButton("FalseBtn").onClick.AddListener(CloseThisWindow);
        GetButton("TrueBtn").onClick.AddListener(OnClickBtn);
    }
    private void OnClickBtn()
    {
        MonoSingleton<PlayerStatusChange>.Instance.OutOnline();
        CloseThisWindow();
    }
}
