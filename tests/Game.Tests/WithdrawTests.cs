/*
 * Checks the withdrawal window. The listed amounts depend on the Redpaglevel tier, and a balance
 * close to a higher amount offers to raise the tier. A balance below the tier amount gives a tip,
 * and the form posts the account, name and phone to the server. Amounts reads each entry's money
 * text.
 */
using System.Linq;
using UnityEngine.UI;
using Xunit;

public class WithdrawTests : GameTest
{
    static string[] Amounts(WithDrawWindow window)
    {
        var content = window.GetGameObject("BankContent").transform;
        // Split('<')[0] keeps only the text before the first '<', so a number followed by
        // rich-text markup reduces to the number alone.
        return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).Find("BankBox/TxtMoney").GetComponent<TMPro.TextMeshProUGUI>().text.Split('<')[0]).ToArray();
    }

    [Fact]
    public void TheAmountsFollowTheTierAndANearBalanceCanRaiseIt()
    {
        Data.Instance.Redpaglevel = 2;
        StartToLevelList().GetButton("Btn_WithDraw").onClick.Invoke();
        var window = UIManager.GetUI<WithDrawWindow>();
        // Tier 2 lists amounts from 200 up, and tier 1 below adds 100 in front.
        Assert.Equal(new[] { "200", "500", "1000" }, Amounts(window));
        window.CloseThisWindow();

        Data.Instance.Redpaglevel = 1;
        Data.Instance.RedGlod = 95f;
        window = UIManager.OpenUIWindow<WithDrawWindow>();
        Assert.Equal(new[] { "100", "200", "500", "1000" }, Amounts(window));
        // WithDrawItem2 is the third entry, 500; choosing it at a balance of 95 shows the raise
        // button, and confirming sets the tier to 3, so the list then starts at 500.
        window.GetGameObject("WithDrawItem2").transform.Find("BankBox").GetComponent<Toggle>().isOn = true;
        Assert.True(window.GetGameObject("UpRedBtn").activeSelf);
        window.GetButton("UpRedBtn").onClick.Invoke();
        Assert.Equal("确定将提现金额提高到500元", UIManager.GetUI<UpWithdrawTipsWindow>().GetTextProMesh("TipsTxt").text);
        UIManager.GetUI<UpWithdrawTipsWindow>().GetButton("TrueBtn").onClick.Invoke();
        Assert.Equal(3, Data.Instance.Redpaglevel);
        Assert.Equal(new[] { "500", "1000" }, Amounts(window));
        Assert.True(window.GetGameObject("mainBtn").activeSelf);
    }

    [Fact]
    public void AWithdrawalBelowTheTierAmountGivesTheTip()
    {
        // 99 is below the lowest amount of 100, so the withdraw button gives the low-balance tip.
        Data.Instance.RedGlod = 99f;
        StartToLevelList().GetButton("Btn_WithDraw").onClick.Invoke();
        UIManager.GetUI<WithDrawWindow>().GetButton("mainBtn").onClick.Invoke();
        Assert.Equal("红包余额不足，暂时无法提现", UIManager.GetUI<TipsWindow>().GetTextProMesh("TipsTmp").text);
    }

    [Fact]
    public void TheFormSendsAccountNameAndPhoneToTheServer()
    {
        StartToLevelList();
        NetSys.Instance.code = "wx-code-2";
        GameStatus2.OpenWithdraw_EndWD(null);
        var form = UIManager.GetUI<Withdraw_EndWindow>();
        // SetMoneyNumber(-1) is expected to show 100 as the amount.
        form.SetMoneyNumber(-1);
        Assert.Equal("提现金额：100元", form.GetTextProMesh("Tmp").text);
        string Tip() => UIManager.GetUI<TipsWindow>()?.GetTextProMesh("TipsTmp").text;
        form.GetInputField("AccountIPF").text = "pay@example.com";
        form.GetInputField("PhoneIPF").text = "13800000000";
        // The name field is still empty, so the first submit ends in the data error tip.
        form.GetButton("Button").onClick.Invoke();
        Assert.True(RunUntil(() => Tip() == "提交的数据有误", 2));
        form.GetInputField("NameIPF").text = "小红";
        form.GetButton("Button").onClick.Invoke();
        Assert.True(RunUntil(() => Tip() == "操作成功", 2));
        // The test server keeps each cash request's fields; the last one must carry the cashcoin
        // action, the three form fields and an amount of 100.
        var request = Server.CashRequests.Last();
        Assert.Equal(("cashcoin", "pay@example.com", "小红", "13800000000"), (request["action"], request["zfb"], request["name"], request["phone"]));
        Assert.Equal(100, double.Parse(request["rmb"]));
    }
}
