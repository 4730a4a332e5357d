/*
 * Checks the red-packet rules of DataSys and Data directly, without running frames: a planned
 * split keeps its total, payouts stop near a tier's cap, and writes to RedGlod are counted and
 * capped by tier.
 */
using System.Linq;
using Xunit;

public class DataRulesTests : GameTest
{
    [Fact]
    public void RedPacketPlanAlwaysSumsToItsTotal()
    {
        Assert.Equal(864, DataSys.GetRedFloat(864, 28, 5, 50, 10, 0, 0, 0).Sum());
    }

    [Fact]
    public void RedPacketPaysOneThenNothingNearTheTierCap()
    {
        Data.Instance.Redpaglevel = 1;
        Data.Instance.RedGlod = 95f;
        Assert.Equal(1, DataSys.GetRedInt(5));
        Data.Instance.RedGlod = 100f;
        Assert.Equal(0, DataSys.GetRedInt(6));
    }

    [Fact]
    public void BalanceIsCappedByTierAndEachWriteCountsAPacket()
    {
        int before = Data.Instance.RedpagNum;
        Data.Instance.RedGlod = 150f;
        Assert.Equal(before + 1, Data.Instance.RedpagNum);
        Assert.Equal(99.99f, Data.Instance.RedGlod);
        // The write kept 150, so raising the tier to 2 lets it read back whole.
        Data.Instance.Redpaglevel = 2;
        Assert.Equal(150f, Data.Instance.RedGlod);
    }
}
