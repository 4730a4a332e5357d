using System;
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
        Assert.Equal(7 + 2, cards.childCount);
        Assert.Equal("关卡1", UIManager.GetUI<GameWindow>().GetGameObject("LevelCard1").GetComponent<UIBase>().GetTextProMesh("TMP_LevelCar0").text);
    }

    [Fact]
    public void ServerDownGivesTheNetErrorTipAndTheListStillOpens()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9");
        StartGame();
        Assert.True(RunUntil(() => UIManager.GetUI<TipsWindow>() != null));
        Assert.Equal(LanguageManager.GetContentByKey("AD/NetError"), UIManager.GetUI<TipsWindow>().GetTextProMesh("TipsTmp").text);
        Assert.True(RunUntil(() => UIManager.GetUI<GameWindow>() != null && UIManager.GetUI<LoadingWindow>() == null));
    }
}
