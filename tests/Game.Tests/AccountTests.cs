/*
 * Drives account features through the game's own windows: login and logout, a refused login, the
 * invite window picked by the stored user code, and sharing a screenshot. Each test presses
 * buttons found by name on windows from UIManager, then runs game frames with RunUntil until a
 * condition holds or its game-time limit passes. Meanwhile the server answers over HTTP, and
 * ConsoleDuring captures its console lines to count its requests.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AccountTests : GameTest
{
    /// <summary>
    /// Each lookup expects the window that the press before it opened, so the three presses must
    /// stay in this order.
    /// </summary>
    static void LogIn(GameWindow list)
    {
        list.GetButton("Set_Btn").onClick.Invoke();
        UIManager.GetUI<SetWindow>().GetButton("Btn_Inline").onClick.Invoke();
        UIManager.GetUI<WXTipsWindow>().GetButton("Btn_InOnline").onClick.Invoke();
    }

    /// <summary>What the game and the server stand-in print while the action runs.</summary>
    static string ConsoleDuring(Action action)
    {
        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        // Console.Out is restored in finally, so output after a failing assertion inside the
        // action still reaches the real console.
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    [Fact]
    public void LoginFillsTheUserAndLogoutForgetsIt()
    {
        LogIn(StartToLevelList());
        Assert.True(RunUntil(() => NetSys.Instance.userInfo != null, 2));
        Assert.True(PlayStutes.isOnline);
        Assert.Equal("wx-code-1", PlayerPrefs.GetString("usercode"));
        Assert.Equal("小明", UIManager.GetUI<SetWindow>().GetText("Txt_Name").text);

        UIManager.GetUI<SetWindow>().GetButton("Btn_Outline").onClick.Invoke();
        UIManager.GetUI<OutOnlineWindow>().GetButton("TrueBtn").onClick.Invoke();
        // A login after a logout must ask the server for the user's info once; the extra half
        // second gives a duplicate request time to show in the captured log.
        string log = ConsoleDuring(() =>
        {
            LogIn(UIManager.GetUI<GameWindow>());
            Assert.True(RunUntil(() => NetSys.Instance.userInfo != null, 2));
            Run(0.5f);
        });
        Assert.Single(Regex.Matches(log, "server: info "));

        // A restart logs in from the stored usercode without any press, so userInfo fills again
        // before the logout below clears it.
        StartToLevelList();
        Assert.True(RunUntil(() => NetSys.Instance.userInfo != null, 2));
        UIManager.GetUI<GameWindow>().GetButton("Set_Btn").onClick.Invoke();
        UIManager.GetUI<SetWindow>().GetButton("Btn_Outline").onClick.Invoke();
        UIManager.GetUI<OutOnlineWindow>().GetButton("TrueBtn").onClick.Invoke();
        Assert.Null(NetSys.Instance.userInfo);
        Assert.False(PlayerPrefs.HasKey("usercode"));
        Assert.True(PlayStutes.isOffLine && !PlayStutes.isOnline);
        Assert.Equal("游客", UIManager.GetUI<SetWindow>().GetText("Txt_Name").text);
    }

    [Fact]
    public void ACodeTheServerRefusesShowsItsTip()
    {
        // The variable is cleared in finally so it does not reach the tests that run after this
        // one.
        Environment.SetEnvironmentVariable("DK_WECHAT_CODE", "wx-unknown");
        try
        {
            LogIn(StartToLevelList());
            Assert.True(RunUntil(() => UIManager.GetUI<TipsWindow>() != null, 2));
            Assert.Equal("微信登录失败，请重试", UIManager.GetUI<TipsWindow>().GetTextProMesh("TipsTmp").text);
            Assert.Null(NetSys.Instance.userInfo);
        }
        finally { Environment.SetEnvironmentVariable("DK_WECHAT_CODE", null); }
    }

    [Fact]
    public void TheInviteWindowFollowsTheFriendsWhoPaid()
    {
        // A code stored before the start logs the game in as that account: wx-code-2 leads to
        // Invite_FWindow, and wx-code-1 to Invite_TWindow with six friend rows.
        PlayerPrefs.SetString("usercode", "wx-code-2");
        var list = StartToLevelList();
        list.GetButton("Invite_Btn").onClick.Invoke();
        Assert.True(RunUntil(() => UIManager.GetUI<Invite_FWindow>() != null, 2));

        PlayerPrefs.SetString("usercode", "wx-code-1");
        list = StartToLevelList();
        list.GetButton("Invite_Btn").onClick.Invoke();
        Assert.True(RunUntil(() => UIManager.GetUI<Invite_TWindow>() != null, 2));
        Assert.True(RunUntil(() => UIManager.GetUI<Invite_TWindow>().GetGameObject("FriendContent").transform.childCount == 6, 2));
        Assert.Equal("125.00<size=60>元", UIManager.GetUI<Invite_TWindow>().GetTextProMesh("MoneyTxt").text);

        NetSys.Instance.RedCash("pay@example.com", "小明", "13800000000");
        Run(0.5f);
        try
        {
            UIManager.GetUI<Invite_TWindow>().CloseThisWindow();
            list.GetButton("Invite_Btn").onClick.Invoke();
            // The ?. covers frames before the window reopens; 3 seconds is 90 frames of 1/30.
            Assert.True(RunUntil(() => UIManager.GetUI<Invite_TWindow>()?.GetTextProMesh("StateTxt").text == "<size=60>提现审核中！", 3));
            UIManager.GetUI<Invite_TWindow>().GetButton("Btn2WithDraw").onClick.Invoke();
            Assert.Equal("提现审核中", UIManager.GetUI<Invite_TWindow>().GetTextProMesh("TxtTips").text);
            Assert.Null(UIManager.GetUI<Withdraw_EndWindow>());
        }
        finally { Server.CashRequests.RemoveAll(r => r["action"] == "hbcash"); }
    }

    [Fact]
    public void TheShareHandsTheScreenshotOn()
    {
        PlayerPrefs.SetString("usercode", "wx-code-1");
        StartToLevelList().GetButton("Invite_Btn").onClick.Invoke();
        Assert.True(RunUntil(() => UIManager.GetUI<Invite_TWindow>() != null, 2));
        // The half second lets the screenshot at sspath be written before its file is checked.
        Run(0.5f);
        Assert.True(File.Exists(NetSys.Instance.sspath));
        UIManager.GetUI<Invite_TWindow>().GetButton("BtnShare").onClick.Invoke();
        string log = ConsoleDuring(() => UIManager.GetUI<ShareWindow>().GetButton("WXBtn").onClick.Invoke());
        Assert.Contains("[share] friend " + NetSys.Instance.sspath, log);
    }
}
