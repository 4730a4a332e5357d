/*
 * Login prompt. Its login button closes the window, listens for "Onlinesuccess" and starts the
 * login. The listener then fetches red-packet info and decides what to open next. IsOpenPanel
 * chooses between the invite windows and a plain refresh, and OpenShare also opens the share
 * window.
 */
using UnityEngine;

public class WXTipsWindow : UIWindowBase
{
    private bool isOpenPanel;
    public bool OpenShare;

    public override void OnInit()
    {
        base.OnInit();
        GetButton("BackBtn").onClick.AddListener(CloseThisWindow);
        GetButton("Btn_InOnline").onClick.AddListener(WXDL);
    }

    public void IsOpenPanel(bool ison)
    {
        isOpenPanel = ison;
    }

    private void WXDL()
    {
        CloseThisWindow();
        // The listener is added before the login starts, so a success event dispatched during
        // InOnline is not missed.
        GlobalEvent.AddEvent("Onlinesuccess", _CallBack, true);
        MonoSingleton<PlayerStatusChange>.Instance.InOnline();
    }
    private void _CallBack(params object[] objs)
    {
        if (isOpenPanel)
        {
            MonoSingleton<NetSys>.Instance.GetNetRedInfo((object[] _objs) =>
            {
                // Zero money opens Invite_FWindow and returns early, so InitShareImg runs once on
                // every path. Five or more inactive users open Invite_TWindow with the user list.
                if (MonoSingleton<NetSys>.Instance.allMoney == 0)
                {
                    UIManager.OpenUIWindow<Invite_FWindow>();
                    MonoSingleton<RedShare>.Instance.InitShareImg();
                    return;
                }
                else if (MonoSingleton<NetSys>.Instance.inactive >= 5)
                {
                    UIManager.OpenUIWindow<Invite_TWindow>().SetRefresh(MonoSingleton<NetSys>.Instance.list_userdata);
                }
                else
                {
                    UIManager.OpenUIWindow<Invite_FWindow>();
                }

                MonoSingleton<RedShare>.Instance.InitShareImg();
            }); 
        }
        else
        {
            MonoSingleton<NetSys>.Instance.GetNetRedInfo((object[] _objs) =>
            {
                GlobalEvent.DispatchEvent(E_PlayStateInfoRefresh.NetUserInfo);
                    MonoSingleton<RedShare>.Instance.InitShareImg();
                if (OpenShare)
                {
                    UIManager.OpenUIWindow<ShareWindow>();
                    OpenShare = false;
                }
            });
        }
        
    }
}
