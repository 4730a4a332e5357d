/*
 * Checks start-up: the server's flags land in PlayStutes, and the level list opens with its cards.
 * When the server cannot be reached, a net error tip shows above the list and the list still
 * opens. LevelListTests checks each card's state against UnlockLevel, the next unlock time and
 * saved progress. It also checks the bonus level that an ad keeps open for twelve hours.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartTakesTheServersFlagsAndOpensTheLevelList()
    {
        StartToLevelList();
        Assert.True(PlayStutes.isVersion && PlayStutes.isLockLevelRedPag && PlayStutes.isLockInviteRedPag);
        var cards = UIManager.GetUI<GameWindow>().GetGameObject("Content").transform;
        // The server reports 7 levels, and the content holds two children beyond the level cards.
        Assert.Equal(7 + 2, cards.childCount);
        Assert.Equal("关卡1", UIManager.GetUI<GameWindow>().GetGameObject("LevelCard1").GetComponent<UIBase>().GetTextProMesh("TMP_LevelCar0").text);

        PlayStutes.isChinese = false;
        // With isChinese off the loading window picks its English image; the finally restores the
        // flag so other tests still run in Chinese.
        try { Assert.Equal("loading-en", UIManager.OpenUIWindow<LoadingWindow>().GetImage("LanguageTxt").sprite.name); }
        finally { PlayStutes.isChinese = true; }
    }

    [Fact]
    public void ServerDownGivesTheNetErrorTipAndTheListStillOpens()
    {
        // The base URL points at a local port where no game server is expected, so the start-up
        // requests fail.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9");
        StartGame();
        Assert.True(RunUntil(() => UIManager.GetUI<TipsWindow>() != null));
        Assert.Equal(LanguageManager.GetContentByKey("AD/NetError"), UIManager.GetUI<TipsWindow>().GetTextProMesh("TipsTmp").text);
        Assert.True(RunUntil(() => UIManager.GetUI<GameWindow>() != null, 1));
        var windows = UIManager.UILayerManager.UICameraList[0].m_root.Cast<Transform>().ToList();
        // The tip must draw above the level list; in Unity UI, later siblings under the same root
        // draw on top of earlier ones.
        Assert.True(windows.IndexOf(UIManager.GetUI<TipsWindow>().transform) > windows.IndexOf(UIManager.GetUI<GameWindow>().transform));
        // The loading window must close in the end, leaving the list open.
        Assert.True(RunUntil(() => UIManager.GetUI<GameWindow>() != null && UIManager.GetUI<LoadingWindow>() == null));
    }
}

public class LevelListTests : GameTest
{
    [Fact]
    public void EachCardShowsTheStateOfItsLevel()
    {
        Data.Instance.UnlockLevel = 2;
        Data.Instance.NextLevelUnlockTime = DateTime.Now.AddMinutes(5);
        // One of level 0's four items is saved as found, so card 1 shows 25%.
        RecordManager.SaveRecord("UserLevelProgress0", "1_cup", true);
        var list = StartToLevelList();
        UIBase Card(int i) => list.GetGameObject("LevelCard" + i).GetComponent<UIBase>();
        // With UnlockLevel 2, card 1 shows its in-progress state, card 3 the timed wait and card 4
        // the locked state; State6 on card 8 turns on only once UnlockLevel reaches 7.
        Assert.True(Card(1).GetGameObject("State3").activeSelf);
        Assert.Equal("25%", Card(1).GetTextProMesh("Progress_TMP").text);
        Assert.True(Card(3).GetGameObject("State4").activeSelf);
        Assert.StartsWith("还有04:", Card(3).GetTextProMesh("TMP_TimeUnlock").text);
        Assert.True(Card(4).GetGameObject("State5").activeSelf);
        Assert.False(Card(8).GetGameObject("State6").activeSelf);

        // Tapping a locked card shows the Tips panel, and Btn_GoToLevel hides it again.
        Card(4).GetButton("Btn_State5").onClick.Invoke();
        Assert.True(list.GetGameObject("Tips").activeSelf);
        list.GetButton("Btn_GoToLevel").onClick.Invoke();
        Assert.False(list.GetGameObject("Tips").activeSelf);

        Data.Instance.UnlockLevel = 7;
        Assert.True(StartToLevelList().GetGameObject("LevelCard8").GetComponent<UIBase>().GetGameObject("State6").activeSelf);
    }

    [Fact]
    public void TheBonusLevelStaysOpenAfterItsAdUntilItsTwelveHoursEnd()
    {
        Data.Instance.UnlockLevel = 5;
        // Level 5 is made the bonus level; entering it through Btn_Level and going back to the
        // list unlocks it for more than eleven hours.
        Data.Instance.RandomRefreshLevel = 5;
        StartToLevelList().GetButton("Btn_Level").onClick.Invoke();
        Assert.True(RunUntil(() => UIManager.GetUI<PlayWindow>()?._levelNum == 5, 5));
        GameStatus2.OpenGameWD(null);
        Run(1);
        Assert.True(Data.Instance.RandomRefreshLevelUnlock);
        Assert.True(Data.Instance.RandomRefreshTime > DateTime.Now.AddHours(11));

        // Moving the end one second into the past ends the unlock, while the same level stays the
        // bonus level.
        Data.Instance.RandomRefreshTime = DateTime.Now.AddSeconds(-1);
        Run(1);
        Assert.False(Data.Instance.RandomRefreshLevelUnlock);
        Assert.Equal(5, Data.Instance.RandomRefreshLevel);
    }
}
