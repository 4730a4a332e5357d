/*
 * Withdrawal screen that shows the balance and lists the amounts allowed by the current
 * Redpaglevel tier as toggles in a recycling scroll view. Choosing a higher amount swaps the
 * withdraw button for an upgrade button. That button opens UpWithdrawTipsWindow with _indexInt,
 * and confirming there calls ViewScrollView to rebuild the list for the new tier.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using AillieoUtils;
using UnityEngine.Events;

using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;
public class WithDrawWindow : UIWindowBase
{
    AillieoUtils.ScrollView scrollView;
    LoadCoinCashInfo info;
    Toggle FristTGL;
    /// <summary>
    /// Amount used in the balance check; OnClickWithDrow sets it from the tier, and the selected
    /// toggle also sets it.
    /// </summary>
    int _toggleInt;
    /// <summary>
    /// Tier that the selected amount belongs to, passed to the upgrade prompt.
    /// </summary>
    int _indexInt;
    public override void OnInit()
    {
        GetButton("Btnback").onClick.AddListener(() => { CloseThisWindow(); });
        GetButton("mainBtn").onClick.AddListener(OnClickWithDrow);
        GetButton("Btn2History").onClick.AddListener(OnClickOpenHistory);
        GetButton("UpRedBtn").onClick.AddListener(() => { UIManager.OpenUIWindow<UpWithdrawTipsWindow>().SetUpLevel(_indexInt); });

        scrollView = GetGameObject("BankSV").GetComponent<ScrollView>();
        // The instructions and font size follow the language, with a smaller font for the longer
        // English text.
        GetTextProMesh("Text").text = LanguageManager.CurrentLanguage == SystemLanguage.Chinese ? "提现说明：\n1:支付宝提现需要实名认证，请务必把支付宝实名认证。\n2:提现申请3个工作日内审核，审核通过即可到账。 \n3:如出现作弊行为，有权拒绝支付。" : "Matters need attention:\n1:PayPal withdrawal requires real-name authentication, please be sure to verify PayPal's real-name authentication.\n2:Your withdrawal application will be checked in 3 working days, and the money will arrive upon approval. \n3:Have the right to refuse payment if cheating occurs.";
        GetTextProMesh("Text").fontSize = LanguageManager.CurrentLanguage == SystemLanguage.Chinese ? 40 : 30;
    }

    public override void OnOpen()
    {
        OnRefresh();
        ViewScrollView();
    }
    public override void OnRefresh()
    {
        GetTextProMesh("MoneyTxt").text = MonoSingleton<Data>.Instance.RedGlod.ToString("f2") + "<size=60>" + LanguageManager.GetContentByKey("AD/unit");
    }
    private void OnClickOpenHistory()
    {
        TipsShow(LanguageManager.GetContentByKey("AD/NOTXJL"));
    }
    private void OnClickWithDrow()
    {
        // The balance is checked against the tier's lowest amount: tier 2 needs at least 200,
        // otherwise a tip is shown.
        switch (MonoSingleton<Data>.Instance.Redpaglevel)
        {
            case 1:
                _toggleInt = 100;
                break;
            case 2:
                _toggleInt = 200;
                break;
            case 3:
                _toggleInt = 500;
                break;
            case 4:
                _toggleInt = 1000;
                break;
        }

        if (MonoSingleton<Data>.Instance.RedGlod < _toggleInt)
        {
            TipsShow(LanguageManager.GetContentByKey("AD/HBBZ"));
            return;
        }
    }

    public void ViewScrollView()
    {
        // Tier 1 lists all four amounts, and each higher tier drops the smallest one; a tier
        // outside 1 to 4 leaves the list empty.
        int[] RMBNum = new int[0];
        switch (MonoSingleton<Data>.Instance.Redpaglevel)
        {
            case 1:
                RMBNum = new int[4]{
          100,200,500,1000
        };
                break;
            case 2:
                RMBNum = new int[3]{
          200,500,1000
        };
                break;
            case 3:
                RMBNum = new int[2]{
          500,1000
        };
                break;
            case 4:
                RMBNum = new int[1]{
          1000
        };
                break;
        }
        info = new LoadCoinCashInfo("1", RMBNum);
        scrollView.SetUpdateFunc(updateFunc);
        scrollView.SetItemCountFunc(itemCountFunc);

        scrollView.UpdateData();
        // The first bound toggle is selected as the default. TipsTxt appears once the balance is
        // within 10 of the smallest amount, such as 190 when that amount is 200.
        FristTGL.isOn = true;
        GetGameObject("TipsTxt").SetActive((MonoSingleton<Data>.Instance.RedGlod >= info.list[0] - 10));
        
    }

    private void updateFunc(int index, RectTransform item)
    {
        item.gameObject.SetActive(true);

        int money = info.list[index];

        item.transform.Find("BankBox/TxtMoney").GetComponent<TextMeshProUGUI>().text = money.ToString() + "<size=60>" + LanguageManager.GetContentByKey("AD/unit");

        item.transform.Find("BankBox").GetComponent<Toggle>().group = scrollView.GetComponent<ToggleGroup>();
        // Items are recycled, so old listeners are removed before the new one captures this row's
        // money and index.
        item.transform.Find("BankBox").GetComponent<Toggle>().onValueChanged.RemoveAllListeners();

        int _index = index;
        item.transform.Find("BankBox").GetComponent<Toggle>().onValueChanged.AddListener((bool ison) =>
        {
            if (ison)
            {
                _toggleInt = money;
                // Tier of the chosen row: at tier 2, row 1 (500) gives 3, which
                // UpWithdrawTipsWindow maps back to 500.
                _indexInt = index + MonoSingleton<Data>.Instance.Redpaglevel;
                // Any row past the first, with the balance near the smallest amount, shows the
                // upgrade button instead of the withdraw button.
                if (_index > 0 && MonoSingleton<Data>.Instance.RedGlod >= info.list[0]-10)
                {
                    BtnRedUpState(true);
                }
                else
                {

                    BtnRedUpState(false);
                }
            }
        });

        // Only the first item ever bound is kept as the default toggle.
        if (FristTGL == null)
            FristTGL = item.transform.Find("BankBox").GetComponent<Toggle>();
    }
    private int itemCountFunc()
    {
        return info.list.Length;
    }
    void BtnRedUpState(bool isUpRedPagLevel)
    {
        GetGameObject("UpRedBtn").SetActive(isUpRedPagLevel);
        GetGameObject("mainBtn").SetActive(!isUpRedPagLevel);
        scrollView.UpdateData();
    }
    public override void OnClose()
    {
        base.OnClose();
    }
}
