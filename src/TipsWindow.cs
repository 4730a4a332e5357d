/*
 * Short-lived message window: RefreshTips sets its text, and it closes itself 0.6 seconds after
 * opening.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsWindow : UIWindowBase
{
    public override void OnOpen()
    {
        Timer.DelayCallBack(0.6f, (objs) => { CloseThisWindow(); });

    }

    public void RefreshTips(string str)
    {
        SetTextMeshProUGUI("TipsTmp", str);
    }
}
