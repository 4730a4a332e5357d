/*
 * Checks the NetSys calls against the test server, and the persistence of Data.Instance. Each call
 * hands the test a callback that stores the reply, and the replies are checked only after time has
 * been run. The data tests set values, restart with Engine.Reset and check which values come back
 * as saved and which are capped or refilled. The last test repeats this with saved times read back
 * under the en-US culture.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class ServerAndDataTests : GameTest
{
    [Fact]
    public void EveryServerCallGetsItsReply()
    {
        StartToLevelList();
        var net = NetSys.Instance;
        // The code names the player to the server; 'wx-code-1' is the player whose replies the
        // asserts below expect, unlike 'wx-nobody' in the next test.
        net.code = "wx-code-1";
        object total = null, read = null, info = null, records = null, agreement = null, privacy = null;
        bool pinged = false;
        // After UnlockLevel 2 is saved, the read reply is expected to report level 3.
        Data.Instance.UnlockLevel = 2;
        net.SavePlayerLevelData();
        // The save must complete before the reads start, so time is run between each group of
        // calls.
        Run(0.2f);
        net.ReadData(d => read = d);
        net.GetToTal(d => total = d);
        net.DmdCashInfo(d => info = d);
        net.DmdCashCoin("1", "pay@example.com", "小明", "13800000000");
        Run(0.2f);
        net.DmdCashRecord(d => records = d);
        net.GetTxtGetuserAgreement(d => agreement = d);
        net.GetTxtPrivacyPolicy(d => privacy = d);
        net.NetworkPing(() => pinged = true);
        Run(0.2f);
        Assert.Equal("{\"level\":\"3\"}", read);
        // Replies arrive as objects such as ToTal and LoadCoinCashInfo, so they are cast back
        // before their fields are checked.
        Assert.Equal(7, ((ToTal)total).levels);
        Assert.Equal(new[] { 1, 5, 10, 50 }, ((LoadCoinCashInfo)info).list);
        // The last cash record is expected to be the withdrawal of 1 sent just above.
        Assert.Equal("1", ((LoadCashRecordList)records).list.Last().rmb);
        Assert.StartsWith("用户协议", (string)agreement);
        Assert.StartsWith("隐私政策", (string)privacy);
        Assert.True(pinged);

        // Saving raw JSON replaces the stored data, so the next read returns that exact string.
        net.SaveData("{\"note\":\"no error\"}");
        Run(0.2f);
        net.ReadData(d => read = d);
        Run(0.2f);
        Assert.Equal("{\"note\":\"no error\"}", read);
    }

    [Fact]
    public void AKnownErrorKeyAndAnHttpErrorShowTheirTips()
    {
        StartToLevelList();
        // An unknown code makes the request fail with an error key, and that key is shown as its
        // tip text.
        NetSys.Instance.code = "wx-nobody";
        NetSys.Instance.SaveData("{}");
        Assert.True(RunUntil(() => UIManager.GetUI<TipsWindow>() != null, 1));
        Assert.Equal("非法请求", UIManager.GetUI<TipsWindow>().GetTextProMesh("TipsTmp").text);
        Run(1);

        NetSys.Instance.code = "wx-code-1";
        // Pointing the base URL at a path the server does not serve produces an HTTP error and the
        // generic network tip.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.BaseUrl + "/missing");
        NetSys.Instance.ReadData(d => { });
        Assert.True(RunUntil(() => UIManager.GetUI<TipsWindow>() != null, 1));
        Assert.Equal("网络错误，请检查网络", UIManager.GetUI<TipsWindow>().GetTextProMesh("TipsTmp").text);
    }

    [Fact]
    public void SavedValuesKeepTheirRulesAcrossARestart()
    {
        var unlock = DateTime.Now.AddMinutes(10);
        Data.Instance.UnlockLevel = 2;
        Data.Instance.Redpaglevel = 2;
        Data.Instance.RedGlod = 250f;
        Data.Instance.NextLevelUnlockTime = unlock;
        Data.Instance.Push = false;
        Data.Instance.LuckyRoll = 7;
        Data.Instance.LuckyDay = DateTime.Now.AddDays(-1);
        int packets = Data.Instance.RedpagNum;

        // Engine.Reset restarts the game, so every value below is read back from storage.
        Engine.Reset();
        Assert.Equal(2, Data.Instance.UnlockLevel);
        // A balance of 250 is saved but comes back as 199.99, so the stored balance is capped on
        // reload.
        Assert.Equal(199.99f, Data.Instance.RedGlod);
        Assert.Equal(packets, Data.Instance.RedpagNum);
        Assert.Equal(unlock.ToString(), Data.Instance.NextLevelUnlockTime.ToString());
        Assert.False(Data.Instance.Push);
        // A day-old LuckyDay makes the restart refill the rolls to 50 and move the day to today.
        Assert.Equal(50, Data.Instance.LuckyRoll);
        Assert.Equal(DateTime.Today, Data.Instance.LuckyDay.Date);
    }

    [Fact]
    public void SavedTimesAreReadBackInAnEnglishCulture()
    {
        // The times are read back under en-US, and each one must still equal the string form of
        // the value saved before the restart.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        var unlock = DateTime.Now.AddMinutes(10);
        Data.Instance.NextLevelUnlockTime = unlock;
        Data.Instance.RandomRefreshTime = unlock;
        Data.Instance.LuckyDay = DateTime.Now;
        Data.Instance.LuckyRoll = 7;
        string saved = Data.Instance.SaveTime.ToString();

        Engine.Reset();
        Assert.Equal(7, Data.Instance.LuckyRoll);
        Assert.Equal(unlock.ToString(), Data.Instance.NextLevelUnlockTime.ToString());
        Assert.Equal(unlock.ToString(), Data.Instance.RandomRefreshTime.ToString());
        Assert.Equal(saved, Data.Instance.SaveTime.ToString());
        // After the restart, LastTime is expected to equal the SaveTime from before it.
        Assert.Equal(saved, Data.Instance.LastTime.ToString());
    }
}
