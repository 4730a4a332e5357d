/*
 * Pause menu with toggles for notifications, sound effects and music, plus buttons to restart,
 * return to main, or continue. Each toggle handler writes its setting and calls OnRefresh to swap
 * the on/off icon. OnOpen loads the toggles from the stored volumes and push flag.
 */
using UnityEngine;
public class PauseWindow : UIWindowBase
{
    #region 重写

    public override void OnInit()
    {
        GetToggle("Tgl_Push").onValueChanged.AddListener(Push);
        GetToggle("Tgl_VFX").onValueChanged.AddListener(VFX);
        GetToggle("Tgl_BG").onValueChanged.AddListener(OpenBG);
        GetButton("Btn_Continue").onClick.AddListener(CloseThisWindow);
    }

    public override void OnOpen()
    {
        AddOnClickListener("Btn_Afresh", GameStatus2.RefreshLevelPlayWD);
        // Btn_GotoMain gets two listeners, so it both opens the game window and closes this pause
        // window; Btn_Afresh likewise restarts and closes.
        AddOnClickListener("Btn_GotoMain", GameStatus2.OpenGameWD);
        AddOnClickListener("Btn_GotoMain", CloseThisWindow);
        AddOnClickListener("Btn_Continue", CloseThisWindow);
        AddOnClickListener("Btn_Afresh", CloseThisWindow);
        // A volume counts as on when it is not exactly zero. Setting isOn to a changed value fires
        // the toggle listeners registered in OnInit, which rewrite and save the same setting.
        GetToggle("Tgl_BG").isOn = !(AudioPlayManager.MusicVolume == 0);
        GetToggle("Tgl_VFX").isOn = !(AudioPlayManager.SFXVolume == 0);
        GetToggle("Tgl_Push").isOn = Data.Instance.Push;
        MonoSingleton<ADEventControl>.Instance.InitReceiveAD(1080);
    }

    public override void OnRefresh()
    {
        SetImageSprite(GetImage("IMG_BG"), GetToggle("Tgl_BG").isOn ? "window-pause-music1" : "window-pause-music2", false);
        SetImageSprite(GetImage("IMG_VFX"), GetToggle("Tgl_VFX").isOn ? "window-pause-sound1" : "window-pause-sound2", false);
        SetImageSprite(GetImage("IMG_Push"), GetToggle("Tgl_Push").isOn ? "window-pause-notice1" : "window-pause-notice2", false);
    }

    private void Push(bool ison)
    {
        Data.Instance.Push = ison;
        OnRefresh();
    }

    private void VFX(bool ison)
    {
        // Toggling writes exactly 1 or 0, so any earlier partial volume is replaced by full volume
        // when switched on.
        AudioPlayManager.SFXVolume = ison ? 1 : 0;

        AudioPlayManager.SaveVolume();
        OnRefresh();
    }

    private void OpenBG(bool ison)
    {
        AudioPlayManager.MusicVolume = ison ? 1 : 0;
        AudioPlayManager.SaveVolume();
        OnRefresh();
    }



    #endregion




}
