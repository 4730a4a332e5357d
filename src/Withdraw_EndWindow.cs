/*
 * Withdrawal form that caches its three input fields as they change and submits them with the
 * amount set through SetMoneyNumber.
 */
using UnityEngine;
using UnityEngine.UI;

public class Withdraw_EndWindow : UIWindowBase
{
    #region 变量
    int mey;
    int _n;
    int n;
    #endregion
    #region 方法重写
    public override void OnInit()
    {
        base.OnInit();
        GetButton("CloseBtn").onClick.AddListener(CloseThisWindow);
        GetInputField("AccountIPF").onValueChanged.AddListener(EventChange1);
        GetInputField("NameIPF").onValueChanged.AddListener(EventChange2);
        GetInputField("PhoneIPF").onValueChanged.AddListener(EventChange3);

        GetButton("Button").onClick.AddListener(EventBtnOnClick);

    }
    string str1 = "";
    string str2 = "";
    string str3 = "";
    private void EventChange1(string str)
    {
        str1 = str;
        Debug.Log("支付宝输入完成");
    }

    private void EventChange2(string str)
    {
        str2 = str;
        Debug.Log("真实姓名");
    }

    private void EventChange3(string str)
    {
        str3 = str;
        Debug.Log("手机号码");
    }
    private void EventBtnOnClick()
    {
        // Only a window set up with 1 uses RedCash. Otherwise the amount is sent in the "n"
        // format, so 100 becomes "100.00" under an English culture.
        if (_n == 1)
        {
            MonoSingleton<NetSys>.Instance.RedCash(str1, str2, str3);
        }
        else
        {
            MonoSingleton<NetSys>.Instance.DmdCashCoin(n.ToString("n"), str1, str2, str3);
        }
    }
    public void SetMoneyNumber(int n)
    {
        mey = n;
        _n = n;
        // -1 means the default amount of 100, while _n keeps -1, so the submit goes to
        // DmdCashCoin.
        if (n == -1)
        {
            mey = 100;
        }
        this.n = mey;
        GetTextProMesh("Tmp").text = "提现金额：" + mey + "元";
    }
    #endregion
}
