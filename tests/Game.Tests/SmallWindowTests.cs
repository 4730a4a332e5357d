/*
 * Checks the small windows. The network overlay opens and closes on GlobalEvent events or closes
 * after a timeout, and the toast closes itself. The handler table pairs each GameStatus2 open
 * handler with the UIManager lookup for the window it should open. The loop calls each handler
 * with the same click event and checks that its window is up.
 */
using System;
using Xunit;

public class SmallWindowTests : GameTest
{
    [Fact]
    public void TheNetworkOverlayClosesOnItsEventOrAfterTenSeconds()
    {
        StartToLevelList();
        GlobalEvent.DispatchEvent(EVT.OpenNetLoading);
        Assert.NotNull(UIManager.GetUI<NetDataLoadingWindow>());
        GlobalEvent.DispatchEvent(EVT.CloseNetLoading);
        Assert.Null(UIManager.GetUI<NetDataLoadingWindow>());

        GlobalEvent.DispatchEvent(EVT.OpenNetLoading);
        // At 9.5 seconds the overlay is still up and by 10.5 it has closed, so its timeout falls
        // between the two.
        Run(9.5f);
        Assert.NotNull(UIManager.GetUI<NetDataLoadingWindow>());
        Run(1);
        Assert.Null(UIManager.GetUI<NetDataLoadingWindow>());
    }

    [Fact]
    public void TheToastClosesItself()
    {
        StartToLevelList();
        UIManager.Tips("你好");
        // The toast is still shown at 0.5 seconds and is gone by 0.7.
        Run(0.5f);
        Assert.NotNull(UIManager.GetUI<TipsWindow>());
        Run(0.2f);
        Assert.Null(UIManager.GetUI<TipsWindow>());
    }

    [Fact]
    public void EveryHandlerOpensItsWindow()
    {
        StartToLevelList();
        // A future unlock time keeps the next-level wait window from opening the play window by
        // itself during the loop.
        Data.Instance.NextLevelUnlockTime = DateTime.Now.AddMinutes(10);
        var handlers = new (Action<InputUIOnClickEvent> open, Func<UIWindowBase> window)[]
        {
            (GameStatus2.OpenHistoryWD, UIManager.GetUI<HistoryWindow>), (GameStatus2.OpenLuckyWD, UIManager.GetUI<LuckyWindow>),
            (GameStatus2.OpenNetDataLoadingWD, UIManager.GetUI<NetDataLoadingWindow>), (GameStatus2.OpenOutOnlineWD, UIManager.GetUI<OutOnlineWindow>),
            (GameStatus2.OpenRedPagWD, UIManager.GetUI<RedPagWindow>), (GameStatus2.OpenShareWD, UIManager.GetUI<WXTipsWindow>),
            (GameStatus2.OpenTipsWD, UIManager.GetUI<TipsWindow>), (GameStatus2.OpenUpWithdrawTipsWD, UIManager.GetUI<UpWithdrawTipsWindow>),
            (GameStatus2.OpenWithdraw_EndWD, UIManager.GetUI<Withdraw_EndWindow>), (GameStatus2.OpenWithDrawWD, UIManager.GetUI<WithDrawWindow>),
            (GameStatus2.OpenSetWD, UIManager.GetUI<SetWindow>), (GameStatus2.OpenStopWD, UIManager.GetUI<StopWindow>),
            (GameStatus2.OpenSucceedWD, UIManager.GetUI<SucceedWindow>), (GameStatus2.OpenWXTipsWD, UIManager.GetUI<WXTipsWindow>),
            (GameStatus2.OpenPauseWD, UIManager.GetUI<PauseWindow>), (GameStatus2.OpenNextLevelUnlockWD, UIManager.GetUI<NextLevelUnlockWindow>),
            (GameStatus2.OpenPlayWD, UIManager.GetUI<PlayWindow>), (GameStatus2.OpenGameWD, UIManager.GetUI<GameWindow>),
        };
        foreach (var (open, window) in handlers)
        {
            // Every handler gets the same click event, with only the component name set.
            open(new InputUIOnClickEvent { m_compName = "Btn_Inline" });
            Assert.NotNull(window());
        }
        // The offline coin window has no handler in the table, so it is opened directly and its
        // back button must close it.
        UIManager.OpenUIWindow<OfflineCoinWindow>().GetButton("BackBtn").onClick.Invoke();
        Assert.Null(UIManager.GetUI<OfflineCoinWindow>());
    }
}
