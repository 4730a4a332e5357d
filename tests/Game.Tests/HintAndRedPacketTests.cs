/*
 * Covers the in-level hint and the red packets. After its ad, a list item's tip button places a
 * marker over the matching picture object and opens the touch mask, and idle time after a find
 * opens the first item's bubble. Opening a packet adds a planned amount to Data.Instance.RedGlod
 * and raises RedpagNum. The last test checks the packet shown from the level list at a zero
 * balance, and that the evaluate window appears only on the first close.
 */
using UnityEngine;
using Xunit;

public class HintAndRedPacketTests : GameTest
{
    [Fact]
    public void TheHintAfterTheAdMarksTheItemAndOpensTheMask()
    {
        SkipGuide();
        var play = OpenLevel(0);
        // PlayItem1 is the second list entry, 1_key, so the hint marker is expected at that
        // object's position.
        var listItem = play.GetGameObject("PlayItem1").GetComponent<UIBase>();
        listItem.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(listItem.GetGameObject("A_Tips").activeSelf);
        listItem.GetButton("TipsBtn").onClick.Invoke();
        // The marker appears only after the ad, so the test waits for the TipsIcon instead of
        // checking at once.
        Assert.True(RunUntil(() => play.GetItemByIndex("TipsIcon", 1) != null, 3));
        Assert.Equal(play.GetGameObject("1_key").transform.position, play.GetItemByIndex("TipsIcon", 1).transform.position);
        Assert.True(play.GetGameObject("TouchMask").activeSelf);
    }

    [Fact]
    public void TenIdleSecondsAfterAFindOpenTheFirstItemsBubble()
    {
        SkipGuide();
        var play = OpenLevel(0);
        Tap(play.GetGameObject("1_key"));
        var first = play.GetGameObject("PlayItem0").GetComponent<UIBase>();
        // Nine seconds after the find the bubble is still closed, and by 10.5 it is open, which
        // places the idle delay between those two marks.
        Run(9);
        Assert.False(first.GetGameObject("A_Tips").activeSelf);
        Run(1.5f);
        Assert.True(first.GetGameObject("A_Tips").activeSelf);
    }

    [Fact]
    public void OpeningAPacketAfterTheAdAddsThePlannedAmountAndCountsAPacket()
    {
        SkipGuide();
        var play = OpenLevel(0);
        Data.Instance.RedGlod = 5f;
        int packet = Data.Instance.RedpagNum;
        // The planned table is in hundredths, so a table value of 150 would add 1.5 to the 5.0
        // balance set just above.
        float amount = DataSys.GetRedInt(packet) / 100f;
        Assert.True(RunUntil(() => play.transform.Find("RedPagIcon")?.gameObject.activeSelf == true, 16));
        play.GetItemByIndex("RedPagIcon", 1).GetButton("red").onClick.Invoke();
        var window = UIManager.GetUI<RedPagWindow>();
        Assert.True(window.GetGameObject("CloseRedPag").activeSelf);
        window.GetButton("OpenRedPagBtn").onClick.Invoke();
        Assert.True(RunUntil(() => window.GetGameObject("OpenRedPag").activeSelf, 3));
        // Compared to three decimal places because the balance is a float.
        Assert.Equal(5f + amount, Data.Instance.RedGlod, 3);
        Assert.Equal(packet + 1, Data.Instance.RedpagNum);
    }

    [Fact]
    public void ThePacketsAreNewPlayerOnAZeroBalanceAndTheEvaluateWindowComesOnce()
    {
        StartToLevelList();
        GameStatus2.OpenRedPagWD(null);
        var window = UIManager.GetUI<RedPagWindow>();
        // With nothing in the balance the window opens in its NextRedPag state, and taking it
        // leaves the balance at exactly 8.88.
        Assert.True(window.GetGameObject("NextRedPag").activeSelf);
        window.GetButton("GetNextLevelBtn").onClick.Invoke();
        Assert.True(RunUntil(() => UIManager.GetUI<RedPagWindow>() == null, 3));
        Assert.Equal(8.88f, Data.Instance.RedGlod, 3);

        Data.Instance.RedGlod = 20.5f;
        // Two rounds at a 20.5 balance: the evaluate window must appear after the first close and
        // must not appear after the second.
        for (int i = 0; i < 2; i++)
        {
            GameStatus2.OpenRedPagWD(null);
            Run(3.5f);
            UIManager.GetUI<RedPagWindow>().GetButton("Close_CloseBtn").onClick.Invoke();
            Assert.Equal(i == 0, UIManager.GetUI<EvaluateWindow>() != null);
            UIManager.GetUI<EvaluateWindow>()?.GetButton("CloseBtn").onClick.Invoke();
        }
    }
}
