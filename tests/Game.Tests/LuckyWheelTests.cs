/*
 * Exercises the lucky wheel reached through the level list's Btn_Phone button. A spin costs one of
 * 50 rolls and lands on a sector that either opens a red packet or adds 1, 2 or 5 to Progress.
 * With Progress at 99, the spin must stop near zero degrees on a packet sector and leave Progress
 * unchanged. With no rolls left, only a tip appears and no ad starts.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LuckyWheelTests : GameTest
{
    static LuckyWindow OpenWheel()
    {
        StartToLevelList().GetButton("Btn_Phone").onClick.Invoke();
        return UIManager.GetUI<LuckyWindow>();
    }

    [Fact]
    public void ASpinSpendsARollAndPaysASectorOfTheProgressTable()
    {
        var wheel = OpenWheel();
        Assert.Equal(50, Data.Instance.LuckyRoll);
        wheel.GetButton("BtnOpenLuck").onClick.Invoke();
        Run(2);
        Assert.Equal(49, Data.Instance.LuckyRoll);
        // Two seconds in the roll is already spent but Progress is still 0; the reward lands only
        // once the dial has stopped.
        Assert.Equal(0, Data.Instance.Progress);
        Run(6);
        bool packet = UIManager.GetUI<RedPagWindow>() != null;
        Assert.True(packet ? Data.Instance.Progress == 0 : new[] { 1, 2, 5 }.Contains(Data.Instance.Progress));
        Assert.Equal("剩余次数：49", wheel.GetTextProMesh("TxtProgress").text);

        Data.Instance.Progress = 99;
        UIManager.GetUI<RedPagWindow>()?.CloseThisWindow();
        wheel.GetButton("BtnOpenLuck").onClick.Invoke();
        Assert.True(RunUntil(() => Data.Instance.LuckyRoll == 48, 3));
        // A dial angle under 10 degrees marks the sector picked when Progress is 99; that sector
        // must open a packet and leave Progress at 99.
        Assert.True(wheel.GetGameObject("Dial").transform.localEulerAngles.z < 10);
        Run(8);
        Assert.NotNull(UIManager.GetUI<RedPagWindow>());
        Assert.Equal(99, Data.Instance.Progress);
    }

    [Fact]
    public void WithNoRollsLeftTheTipShowsAndNothingSpins()
    {
        Data.Instance.LuckyDay = DateTime.Now;
        // LuckyDay is set to now so the rolls are not refilled to 50 before the spin, as a day-old
        // LuckyDay would cause.
        Data.Instance.LuckyRoll = 0;
        var wheel = OpenWheel();
        wheel.GetButton("BtnOpenLuck").onClick.Invoke();
        Assert.Equal("抽奖次数不足", UIManager.GetUI<TipsWindow>().GetTextProMesh("TipsTmp").text);
        Assert.False(MonoSingleton<ADEventControl>.Instance.ADisShow);
    }
}
