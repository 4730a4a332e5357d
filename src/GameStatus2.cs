/*
 * Application status for the main game. On entry it opens a network-loading window and asks NetSys
 * for the server status; the reply is decoded into PlayStutes flags before LoadingWindow opens.
 * Two global events open and close the network-loading window, and the open path also schedules a
 * 10-second automatic close held in closeTimer. The static methods are UI button callbacks that
 * open windows, restart or pick levels, and put some actions behind a WeChat login or a rewarded
 * ad.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class GameStatus2 : IApplicationStatus
{
    /// <summary>
    /// back holds the callback most recently handed to the timer path; closeTimer is the pending
    /// delayed close, if any.
    /// </summary>
    private TimerCallBack back;
    private TimerEvent closeTimer;

    public override void OnEnterStatus()
    {
        // StartRun only queues the status request; its reply arrives later through NetStatus.
        StartRun(null);

        LocalNotificationContorl.Init();
    }

    public static void GoGame()
    {
        AudioPlayManager.PlayMusic2D("SoftMusic", 0);
        MonoSingleton<PlayerStatusChange>.Instance.InOffLine();
    }

    #region StartRun

    public void StartRun(params object[] objs)
    {
        // Shown before the request so it covers the wait for the NetStatus reply.
        UIManager.CreateUIWindow<NetDataLoadingWindow>();
        MonoSingleton<NetSys>.Instance.NetStatus(NetStatus);
        GlobalEvent.AddEvent(EVT.CloseNetLoading, CloseNetDataLoading);
        GlobalEvent.AddEvent(EVT.OpenNetLoading, OpenNetDataLoading);
    }

    #region 审核&微信&红包领取接口

    private void NetStatus(string sta)
    {
        int red = 0;
        // Each optional field seen in the raw text sets one bit: ghbs adds 1, ihbs adds 2, so a
        // reply holding both gives 3 and is parsed as Status3. The test is a plain substring
        // search over the whole string.
        if (sta.Contains("ghbs")) red++;
        if (sta.Contains("ihbs")) red += 2;

        string status = "";
        string ghbs = "";
        string ihbs = "";
        switch (red)
        {
            case 0:
                status = JsonMapper.ToObject<Status>(sta).status;
                break;
            case 1:
                Status1 status1 = JsonMapper.ToObject<Status1>(sta);
                status = status1.status;
                ghbs = status1.ghbs;
                break;
            case 2:
                Status2 status2 = JsonMapper.ToObject<Status2>(sta);
                status = status2.status;
                ihbs = status2.ihbs;
                break;
            case 3:
                Status3 status3 = JsonMapper.ToObject<Status3>(sta);
                status = status3.status;
                ghbs = status3.ghbs;
                ihbs = status3.ihbs;
                break;
        }

        PlayStutes.isWeChat = DKWeChatUtils.Available();
        // isVersion is true only for a status of exactly "0"; a missing ghbs or ihbs stays empty,
        // so that lock flag is false.
        PlayStutes.isVersion = status == "0";
        PlayStutes.isLockLevelRedPag = ghbs == "1";
        PlayStutes.isLockInviteRedPag = ihbs == "1";

        // Opened only after all PlayStutes flags are set.
        UIManager.OpenUIWindow<LoadingWindow>();
    }

    private void CloseNetDataLoading(params object[] objs)
    {
        // Closes only when the window is registered and has at least one open instance, so the
        // event can fire with nothing shown.
        if (UIManager.s_UIs.ContainsKey("NetDataLoadingWindow") && UIManager.s_UIs["NetDataLoadingWindow"].Count > 0)
        {
            UIManager.CloseUIWindow<NetDataLoadingWindow>(true);
        }

        // Cancels the delayed close queued by OpenNetDataLoading, so it cannot close a window
        // opened again later.
        if (closeTimer != null) Timer.DestroyTimer(closeTimer);
        // back is left pointing at the empty CloseLoading.
        back = CloseLoading;
    }

    private void OpenNetDataLoading(params object[] objs)
    {
        UIManager.OpenUIWindow<NetDataLoadingWindow>();

        //延迟调用
        back = CloseNetDataLoading;
        // If CloseNetLoading is not raised within 10 seconds, this timer closes the window itself.
        closeTimer = Timer.DelayCallBack(10f, back);
    }

    private void CloseLoading(params object[] objs)
    {
    }

    #endregion

    #endregion

    #region UICallBack

    //每次修改界面名字要修正按钮方法

    /// <summary>    
    /// 玩法界面
    /// </summary>  
    public static void OpenGameWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<GameWindow>();
    }

    /// <summary>    
    /// 关卡界面
    /// </summary>  
    public static void OpenPlayWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<PlayWindow>().SetLevel(Data.Instance.UnlockLevel);
    }

    public static void RefreshLevelPlayWD(InputUIOnClickEvent inputUIOn)
    {
        // Restart: reads the level shown in the open PlayWindow, clears its saved progress record,
        // then reopens the same level.
        int currLevel = UIManager.GetUI<PlayWindow>()._levelNum;
        RecordManager.CleanRecord("UserLevelProgress" + currLevel);
        UIManager.OpenUIWindow<PlayWindow>().SetLevel(currLevel);
    }

    /// <summary>    
    /// 历史界面
    /// </summary>  
    public static void OpenHistoryWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<HistoryWindow>();
    }

    /// <summary>    
    /// 幸运界面
    /// </summary>  
    public static void OpenLuckyWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<LuckyWindow>();
    }

    /// <summary>    
    /// 更新界面
    /// </summary>  
    public static void OpenNetDataLoadingWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<NetDataLoadingWindow>();
    }

    /// <summary>    
    /// 游客模式提示
    /// </summary>  
    public static void OpenOutOnlineWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<OutOnlineWindow>();
    }

    /// <summary>    
    /// 领取红包界面
    /// </summary>  
    public static void OpenRedPagWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<RedPagWindow>().OnOpenState(1);
    }

    /// <summary>    
    /// 分享界面
    /// </summary>  
    public static void OpenShareWD(InputUIOnClickEvent inputUIOn)
    {
        // Without a logged-in user the WeChat tips panel opens with OpenShare set; otherwise
        // ShareWindow opens directly.
        if (MonoSingleton<NetSys>.Instance.userInfo == null)
        {
            UIManager.OpenUIWindow<WXTipsWindow>().IsOpenPanel(false);
            UIManager.GetUI<WXTipsWindow>().OpenShare = true;
        }
        else
        {
            UIManager.OpenUIWindow<ShareWindow>();
        }
    }

    /// <summary>    
    /// 玩法提示
    /// </summary>  
    public static void OpenTipsWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<TipsWindow>();
    }

    /// <summary>    
    /// 提现确认界面
    /// </summary>  
    public static void OpenUpWithdrawTipsWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<UpWithdrawTipsWindow>();
    }

    /// <summary>    
    /// 提现完成界面
    /// </summary>  
    public static void OpenWithdraw_EndWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<Withdraw_EndWindow>();
    }

    /// <summary>    
    /// 提现界面
    /// </summary>  
    public static void OpenWithDrawWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<WithDrawWindow>();
    }

    /// <summary>    
    /// 设置界面
    /// </summary>  
    public static void OpenSetWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<SetWindow>();
    }

    /// <summary>    
    /// 暂停界面
    /// </summary>  
    public static void OpenPauseWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<PauseWindow>();
    }

    /// <summary>    
    /// 停止界面
    /// </summary>  
    public static void OpenStopWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<StopWindow>();
    }

    /// <summary>    
    /// 关卡成功界面
    /// </summary>  
    public static void OpenSucceedWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<SucceedWindow>();
    }

    public static void OpenNextLevelUnlockWD(InputUIOnClickEvent inputUIOn)
    {
        UIManager.OpenUIWindow<NextLevelUnlockWindow>();
    }

    //开启微信状态提示
    public static void OpenWXTipsWD(InputUIOnClickEvent inputUIOn)
    {
        // Btn_Inline opens the tips panel with false, any other button with true.
        if (inputUIOn.m_compName == "Btn_Inline")
        {
            UIManager.OpenUIWindow<WXTipsWindow>().IsOpenPanel(false);
        }
        else
        {
            UIManager.OpenUIWindow<WXTipsWindow>().IsOpenPanel(true);
        }
    }
    
    //游客登陆
    public static void OutOnline(InputUIOnClickEvent inputUIOn)
    {
        MonoSingleton<PlayerStatusChange>.Instance.OutOnline();
    }

    //邀请界面
    public static void OpenInviteWD(InputUIOnClickEvent inputUIOn)
    {
        if (MonoSingleton<NetSys>.Instance.userInfo == null)
        {
            UIManager.OpenUIWindow<WXTipsWindow>().IsOpenPanel(true);
        }
        else
        {
            // Runs after the server red-packet info returns: zero allMoney opens Invite_FWindow;
            // otherwise Invite_TWindow with the user list when inactive is at least 5, else
            // Invite_FWindow. InitShareImg runs in every branch.
            MonoSingleton<NetSys>.Instance.GetNetRedInfo(_objs =>
            {
                if(MonoSingleton<NetSys>.Instance.allMoney == 0){
                    UIManager.OpenUIWindow<Invite_FWindow>();
                    MonoSingleton<RedShare>.Instance.InitShareImg();
                }else
                {
                    if(MonoSingleton<NetSys>.Instance.inactive >= 5){
                        UIManager.OpenUIWindow<Invite_TWindow>().SetRefresh(MonoSingleton<NetSys>.Instance.list_userdata);
                    }else
                    {
                        UIManager.OpenUIWindow<Invite_FWindow>();
                    }
                    MonoSingleton<RedShare>.Instance.InitShareImg();
                }
                
            });
        }
    }

    #endregion UICallBack

    #region GameCallBack

    //解锁成功提示界面
    public static void TipsUnlock(InputUIOnClickEvent inputUIOn)
    {
        // m_pram holds a 1-based level number, e.g. "5" opens level 4; a non-numeric value makes
        // int.Parse throw.
        UIManager.OpenUIWindow<PlayWindow>().SetLevel(int.Parse(inputUIOn.m_pram) - 1);
    }

    //解锁随机关卡按钮
    public static void OpenGetMoney(InputUIOnClickEvent inputUIOn)
    {
        // Integer Random.Range excludes the max, so this picks 1..count-1.
        UIManager.OpenUIWindow<PlayWindow>().SetLevel(UnityEngine.Random.Range(1, PathData.AllJsonLevelData().data.Count), true);
    }
    
    public static void ViewAD2OpenLevel(InputUIEventBase inputUIOn)
    {

        // Once unlocked the level opens with no ad; otherwise the ad callback opens it, marks it
        // unlocked and sets RandomRefreshTime twelve hours ahead.
        if (Data.Instance.RandomRefreshLevelUnlock)
        {
            UIManager.OpenUIWindow<PlayWindow>().SetLevel(Data.Instance.RandomRefreshLevel);
             Data.Instance.RandomRefreshLevelUnlock = true;
            return;
        }
        MonoSingleton<ADEventControl>.Instance.PlayAvdeo(() =>
        {
            UIManager.OpenUIWindow<PlayWindow>().SetLevel(Data.Instance.RandomRefreshLevel);
            Data.Instance.RandomRefreshLevelUnlock = true;
            Data.Instance.RandomRefreshTime = DateTime.Now.AddHours(12);
        });
    }

    //打开随机关卡
    public static void OpenUnlockRandomLevel(InputUIEventBase inputUIOn)
    {
        UIManager.OpenUIWindow<PlayWindow>().SetLevel(Data.Instance.RandomRefreshLevel);
    }

    //缩短广告观看等待时间
    public static void ViewAD2ShortenTime(InputUIEventBase inputUIOn)
    {
        MonoSingleton<ADEventControl>.Instance.PlayAvdeo(() =>
        {
            // Watching the ad moves the unlock time to now, then opens the current unlock level.
            Data.Instance.NextLevelUnlockTime = DateTime.Now;
            UIManager.OpenUIWindow<PlayWindow>().SetLevel(Data.Instance.UnlockLevel);
        });
    }

    #endregion
}
