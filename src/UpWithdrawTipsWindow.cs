/*
 * Confirmation prompt for raising the withdrawal tier. SetUpLevel stores the tier and shows its
 * amount; confirming writes the tier to Redpaglevel and rebuilds the withdraw list.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpWithdrawTipsWindow : UIWindowBase
{
    private int _amount;
    private int _target;
    public override void OnInit()
    {
        GetButton("TrueBtn").onClick.AddListener(UpRedLevel);
        GetButton("FalseBtn").onClick.AddListener(CloseThisWindow);
    }

    public override void OnRefresh()
    {
        // Tiers 1 to 4 map to 100, 200, 500 and 1000; any other value leaves the previous amount
        // in place.
        switch (_target)
        {
            case 1:
                _amount = 100;
                break;
            case 2:
                _amount = 200;
                break;
            case 3:
                _amount = 500;
                break;
            case 4:
                _amount = 1000;
                break;
        }
        GetTextProMesh("TipsTxt").text = LanguageManager.GetContentByKey("AD/QDJTXJETGD") +_amount + LanguageManager.GetContentByKey("AD/unit");
    }

    void UpRedLevel()
    {
        MonoSingleton<Data>.Instance.Redpaglevel = _target;
        // The withdraw list is rebuilt for the new tier before this window closes.
        UIManager.GetUI<WithDrawWindow>().ViewScrollView();
        CloseThisWindow();
    }

    public void SetUpLevel(int uplevel)
    {
        _target = uplevel;
        OnRefresh();
    }
}
