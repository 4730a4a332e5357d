/*
 * A window that only closes itself when BtnBack is clicked.
 */
using UnityEngine;
using UnityEngine.Networking;

public class HistoryWindow : UIWindowBase
{
    public override void OnInit()
    {
        base.OnInit();
        GetButton("BtnBack").onClick.AddListener(CloseThisWindow);
    }
}
