/*
 * Share sheet whose panel slides up from 550 units below when it opens and slides back down when
 * it closes. Its two buttons send the share path either to a friend or to the timeline.
 * ShareCallBack stores an action, and PlayEvent runs it once and then clears it.
 */
using UnityEngine;

public class ShareWindow : UIWindowBase
{
    private Vector2 v2;
    private DKWeChatListener.WeChatSharedHandler shareevet;

    public override void OnInit()
    {
        GetButton("PYQBtn").onClick.AddListener(() => { ShareType(false, 1, 1); });
        GetButton("WXBtn").onClick.AddListener(() => { ShareType(true, 1, 1); });
        GetButton("BG").onClick.AddListener(CloseThisWindow);
        base.OnInit();
    }

    public override void OnOpen()
    {
        AnimSystem.UguiMove(GetGameObject("AniArea"), new Vector3(0, -550), new Vector3(0, 0), 0.5f, 0, InterpType.Default, false, RepeatType.Once);
    }

    private bool isGoto;

    private void ShareType(bool tofriend, float posx, float posy)
    {
        // Until a share path exists, a click does nothing.
        if (MonoSingleton<NetSys>.Instance.sspath == null)
        {
            return;
        }
        DKWeChatUtils.Share(posx, posy, MonoSingleton<NetSys>.Instance.sspath, tofriend);
    }

    private void SucceeShare()
    {
        if (isGoto)
        {
            PlayEvent();
            isGoto = false;
        }
    }
    public override void CloseThisWindow(bool isPlayAnim = true)
    {
        AnimSystem.UguiMove(GetGameObject("AniArea"), new Vector3(0, 0), new Vector3(0, -550), 0.5f, 0, InterpType.Default, false, RepeatType.Once);
        base.CloseThisWindow();
    }


    System.Action callback;

    /// <summary>
    /// The callback is cleared after it runs, so a stored action fires at most once.
    /// </summary>
    void PlayEvent() { if (callback != null) { callback(); callback = null; } }

    public void ShareCallBack(System.Action e) { callback = e; }

    public override void Liuhai()
    {
    }
}
