/*
 * Friend-invite reward window. SetRefresh totals the money of entries marked inactive and sets the
 * progress toward 100. NetLoad then downloads each friend's sprite one at a time. View asks NetSys
 * for the cash-out status, writes the status line and fills the scroll list. The withdraw button
 * acts on the total and on that status.
 */
using System.Collections;
using System.Collections.Generic;
using AillieoUtils;
using Coffee.UIExtensions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
public class Invite_TWindow : UIWindowBase
{
    public List<UserData> list_userdata;
    int personNum;
    float allMoney;
    float slider;
    /// <summary>
    /// Cash-out status: 1 is finished, 2 is under review, and anything else means not yet
    /// withdrawn.
    /// </summary>
    int state;
    ScrollView scrollView;
    int _countSprite;
    /// <summary>
    /// Last status text written by View, reused as the tip message.
    /// </summary>
    string str;
    public override void OnInit()
    {
        base.OnInit();
        scrollView = GetGameObject("DynamicScrollView").GetComponent<AillieoUtils.ScrollView>();
        GetButton("Btn2WithDraw").onClick.AddListener(OnClickWithDrawa);
        GetButton("BtnShare").onClick.AddListener(ShareEvent);
        GetButton("Btnback").onClick.AddListener(CloseThisWindow);
        GetGameObject("Tips").SetActive(false);

    }


    public void SetRefresh(List<UserData> _list_hand)
    {
        list_userdata = _list_hand;
        personNum = _list_hand.Count;
        allMoney = 0;
        for (int i = 0; i < _list_hand.Count; i++)
        {
            if (_list_hand[i].inactive)
                allMoney += _list_hand[i].money;
        }
        // Progress fraction toward 100; for example, 37.5 gives 0.375.
        slider = allMoney / 100f;
        if (allMoney >= 100)
        {
            state = 1;
        }
        else
        {
            state = 3;
        }
        _countSprite = 0;
        // Closes the loading overlay early when the first entry already has a sprite. The
        // downloads still run and close it again at the end.
        if (list_userdata.Count > 0 && list_userdata[0].usesprite != null)
        {
            GlobalEvent.DispatchEvent(EVT.CloseNetLoading);

        }
        NetLoad();
    }

    /// <summary>
    /// Downloads the sprites one at a time, each finished download calling back in here, then runs
    /// View.
    /// </summary>
    void NetLoad()
    {
        // With an empty list, View runs at once.
        if (_countSprite < list_userdata.Count)
        {
            string url = list_userdata[_countSprite].Usersprite;
            StartCoroutine(Load(url));

        }
        else
        {
            GlobalEvent.DispatchEvent(EVT.CloseNetLoading);
            View();
        }

    }

    /// <summary>
    /// The result is written at index _countSprite, which only works because one download runs at a
    /// time. A failed request leaves the sprite unchanged but still advances the index, so the
    /// chain does not stall.
    /// </summary>
    IEnumerator Load(string url)
    {
        var wr = new UnityWebRequest(url);
        var texD1 = new DownloadHandlerTexture(true);
        wr.downloadHandler = texD1;

        yield return wr.SendWebRequest();
        if (string.IsNullOrEmpty(wr.error))
        {
            Texture2D tx = texD1.texture;
            Sprite mysprite = Sprite.Create(tx, new Rect(0, 0, tx.width, tx.height), new Vector2(0, 0));
            list_userdata[_countSprite].usesprite = mysprite;
        }
        wr.Dispose();
        _countSprite++;
        NetLoad();
    }
    void View()
    {

        GetTextProMesh("TxtFriend").text = "好友人数：" + personNum.ToString();
        GetTextProMesh("MoneyTxt").text = allMoney.ToString("f2") + "<size=60>元";
        // "no" maps to 3, and any other reply goes through int.Parse, which throws on text that is
        // not a number. The text branch switches on the raw string. With a total of 37.5, the
        // default branch shows 62.5 still missing and sets the slider.
        NetSys.I.RedCashStatus(_state =>
        {
            if (_state == "no")
            {
                state = 3;
            }
            else
            {
                state = int.Parse(_state);
            }

            switch (_state)
            {
                case "1":
                    str = GetTextProMesh("StateTxt").text = "恭喜你，已提现"+ NetSys.I.userInfo.hongbao + "元，活动结束!";
                    break;
                case "2":
                    str = GetTextProMesh("StateTxt").text = "<size=60>提现审核中！";
                    break;
                case "3":
                default:
                    var money = NetSys.I.userInfo.hongbao;
                    str = GetTextProMesh("StateTxt").text = "满" + 100 + "元即可提现，仅差<color=#FF3B30>" + (100 - allMoney) + "元";
                    GetSlider("Slider").value = slider;
                    break;

            }
        });



        // The list functions are reset on every View, and View also runs after a withdraw request.
        scrollView.SetUpdateFunc(UpdateFunc);
        scrollView.SetItemCountFunc(ItemCountFunc);


        scrollView.UpdateData();
    }

    /// <summary>
    /// Below 100 only the tip is shown. At 100 or more, status 1 repeats the finished text and 2
    /// shows the review message. Any other status opens Withdraw_EndWindow with -1 and refreshes
    /// the view.
    /// </summary>
    void OnClickWithDrawa()
    {
        if (allMoney >= 100)
        {
            switch (state)
            {
                case 1:
                    Tips(str);
                    break;
                case 2:
                    Tips("提现审核中");
                    break;
                default:
                    var ww = UIManager.OpenUIWindow<Withdraw_EndWindow>();
                    ww.SetMoneyNumber(-1);
                    View();
                    break;

            }
        }
        else
        {
            Tips(str);
        }
    }
    /// <summary>
    /// Each call starts its own two-second timer, so the earliest pending timer hides the tip.
    /// </summary>
    private void Tips(string _str)
    {
        GetGameObject("Tips").SetActive(true);
        GetTextProMesh("TxtTips").text = _str;
        StartCoroutine(CloseTips());
    }

    IEnumerator CloseTips()
    {
        yield return new WaitForSeconds(2);
        GetGameObject("Tips").SetActive(false);
    }
    private void UpdateFunc(int index, RectTransform item)
    {
        // The cached sprite from NetLoad is set at once, and the GetImage coroutine started just
        // above writes to the same Image.
        UserData useList = list_userdata[index];

        item.gameObject.SetActive(true);
        StartCoroutine(NetTool.I.GetImage(useList.Usersprite,
            item.transform.Find("Mask/ImgHand").GetComponent<UnityEngine.UI.Image>()));
        item.transform.Find("Mask/ImgHand").GetComponent<UnityEngine.UI.Image>().sprite = useList.usesprite;
        item.transform.Find("Mask/ImgHand").GetComponent<Coffee.UIExtensions.UIEffect>().effectFactor = useList.inactive ? 0 : 1;
        item.transform.Find("NameTxt").GetComponent<UnityEngine.UI.Text>().text = useList.name;
        // Entries marked inactive show their money, and the others show a prompt.
        item.transform.Find("StateTxt").GetComponent<TMPro.TextMeshProUGUI>().text = useList.inactive ? "<color=#FF3B30><size=48>" + useList.money.ToString("f2") + "元</size></color>" : "<color=#55CC10><size=48>下载App，登录激活!</size></color>";
        // Rows are recycled, so the share handler is cleared before it is re-added to avoid
        // stacking or staying on an activated friend's row.
        item.transform.Find("StateTxt").transform.GetComponent<Button>().onClick.RemoveAllListeners();
        if (!useList.inactive)
        {
            item.transform.Find("StateTxt").transform.GetComponent<Button>().onClick.AddListener(ShareEvent);

        }
    }

    /// <summary>
    /// One row per friend entry.
    /// </summary>
    private int ItemCountFunc()
    {
        return list_userdata.Count;
    }
    void ShareEvent()
    {
        UIManager.OpenUIWindow<ShareWindow>();
    }
    public override void OnClose()
    {
        base.OnClose();
    }
}
