/*
 * Settings window that copies account, balance and audio settings into its controls and writes
 * toggle changes back. OnOpen registers two global events, and OnClose removes them using the same
 * handlers. Both handlers also run on open and on refresh. The toggle handlers write straight to
 * Data or AudioPlayManager and save the audio settings on every change.
 */
using UnityEngine;
using UnityEngine.UI;
public class SetWindow : UIWindowBase
{
    public override void OnInit()
    {
        GetToggle("Tgl_Push").onValueChanged.AddListener(Push);
        GetToggle("Tgl_VFX").onValueChanged.AddListener(VFX);
        GetToggle("Tgl_BG").onValueChanged.AddListener(OpenBG);
        GetToggle("Tgl_Vib").onValueChanged.AddListener(Vid);
    }
    public override void OnOpen()
    {
        AddOnClickListener("Btn_Back", CloseThisWindow, UIEventKey);
        AddOnClickListener("Btn_Outline", GameStatus2.OpenOutOnlineWD, UIEventKey);
        AddOnClickListener("Btn_Inline", GameStatus2.OpenWXTipsWD, UIEventKey);

        // These registrations must stay paired with the removals in OnClose, or a closed window
        // would keep receiving the events.
        GlobalEvent.AddEvent(E_PlayStateInfoRefresh.NetUserInfo, RefreshOnline);
        GlobalEvent.AddEvent(EVT.refreshCoin, RefreshGameRedpag);
        RefreshOnline(null);
        RefreshGameRedpag(null);
    }
    public override void OnClose()
    {
        GlobalEvent.RemoveEvent(E_PlayStateInfoRefresh.NetUserInfo, RefreshOnline);
        GlobalEvent.RemoveEvent(EVT.refreshCoin, RefreshGameRedpag);
        base.OnClose();
    }

    public override void OnRefresh()
    {
        RefreshOnline(null);
        RefreshGameRedpag(null);
    }

    #region 游戏金额
    void RefreshGameRedpag(params object[] objs)
    {
        SetTextMeshProUGUI("TMP_RedPag", MonoSingleton<Data>.Instance.RedGlod.ToString("f2") + "<size=55>" + LanguageManager.GetContentByKey("AD/unit"));
    }
    #endregion
    #region 在线设置
    void RefreshOnline(params object[] objs)
    {
        // With no user info, the guest avatar and name show, and Btn_Inline is shown in place of
        // Btn_Outline.
        if (MonoSingleton<NetSys>.Instance.userInfo == null)
        {
            GetImage("HandImg").sprite = ResourceManager.Load<Sprite>("user-default");
            SetText("Txt_Name", LanguageManager.GetContentByKey("AD/YK"));
        }
        else
        {
            StartCoroutine(MonoSingleton<NetTool>.Instance.GetImage(MonoSingleton<NetSys>.Instance.userInfo.avatarurl, GetImage("HandImg")));
            SetText("Txt_Name", MonoSingleton<NetSys>.Instance.userInfo.nickname);
        }
        // Invitation money comes from NetSys and shows with two decimals whether or not a user is
        // logged in.
        SetTextMeshProUGUI("TMP_Invition", MonoSingleton<NetSys>.Instance.allMoney.ToString("f2") + "<size=55>" + LanguageManager.GetContentByKey("AD/unit"));
        GetGameObject("Btn_Outline").SetActive(MonoSingleton<NetSys>.Instance.userInfo != null);
        GetGameObject("Btn_Inline").SetActive(MonoSingleton<NetSys>.Instance.userInfo == null);
        GetToggle("Tgl_Push").isOn = MonoSingleton<Data>.Instance.Push;
        // The sound toggles are on only when the volume is exactly 1. Setting isOn can fire the
        // toggle listeners, which write the same value back and save it.
        GetToggle("Tgl_VFX").isOn = AudioPlayManager.SFXVolume == 1;
        GetToggle("Tgl_BG").isOn = AudioPlayManager.MusicVolume == 1;
        GetToggle("Tgl_Vib").isOn = AudioPlayManager.Vibrate;
    }
    #endregion
    #region 功能函数
    void Push(bool ison)
    {
        MonoSingleton<Data>.Instance.Push = ison;
    }
    void VFX(bool ison)
    {
        // Sound effects are either fully on or fully muted, and each change is saved at once.
        AudioPlayManager.SFXVolume = ison ? 1 : 0;
        AudioPlayManager.SaveVolume();
    }
    void OpenBG(bool ison)
    {
        AudioPlayManager.MusicVolume = ison ? 1 : 0;
        AudioPlayManager.SaveVolume();
    }
    void Vid(bool ison)
    {
        AudioPlayManager.Vibrate = ison;
        AudioPlayManager.SaveVolume();
    }
    #endregion
}
