/*
 * Offline reward window whose back button closes it; CloseAndGetCoin also stores the current time
 * as SaveTime before closing.
 */
using System;
using UnityEngine;
/// <summary>
/// 离线奖励提示
/// </summary>
public class OfflineCoinWindow : UIWindowBase
{
    public override void OnInit()
    {
        base.OnInit();
        GetButton("BackBtn").onClick.AddListener(CloseThisWindow);
    }

    public override void OnOpen()
    {
    }
    private void CloseAndGetCoin()
    {
        Data.Instance.SaveTime = DateTime.Now;
        CloseThisWindow();
    }
}
