/*
 * Main game screen: a recycling vertical list of level cards, a top bar with balance and avatar,
 * and buttons that open other windows through GameStatus2. OnOpen binds the buttons and global
 * events, sets up the scroll view, fills the balance and avatar, starts the guide, then scrolls to
 * a level. The scroll view must be configured before GoToLevel can scroll. Update runs a
 * half-second tick that moves the card display state every 20 seconds and drives the random-level
 * timer. It also rebuilds the list whenever isNeedUpdata is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AillieoUtils;
using Coffee.UIExtensions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameWindow : UIWindowBase
{
    /// <summary>
    /// Tracks whether TapMoveArea sits at its open position (y -200) rather than its closed one (y
    /// 55), so each move animation starts only on a real change.
    /// </summary>
    bool tapState = true;
    ScrollView scrollView;


    /// <summary>
    /// When set true, the next Update rebuilds the list, scrolls to UnlockLevel and clears the
    /// flag.
    /// </summary>
    public bool isNeedUpdata;
    /// <summary>
    /// Index of the current 20-second period of Time.time; for example, Time.time 45 gives 2.
    /// </summary>
    public int viewCardState;
    /// <summary>
    /// Seconds accumulated since the last half-second tick in Update.
    /// </summary>
    float time;
    public override void OnInit()
    {

        // The scroll view is cached here because ViewScroll, GoToLevel and Update all use it.
        scrollView = GetGameObject("CardLevelArea").GetComponent<AillieoUtils.ScrollView>();
    }
    public override void OnOpen()
    {
        AddEventListener(E_WDRefresh.GameWD);
        AddOnClickListener("Btn_WithDraw", (e) => { GameStatus2 .OpenWithDrawWD(e); }, UIEventKey);
        AddOnClickListener("Set_Btn", (e) => { GameStatus2.OpenSetWD(e); }, UIEventKey);
        AddOnClickListener("Btn_Phone", (e) => { GameStatus2.OpenLuckyWD(e); }, UIEventKey);
        AddOnClickListener("Invite_Btn", (e) => { GameStatus2.OpenInviteWD(e); }, UIEventKey);
        AddOnClickListener("Btn_Level"    , TopBtn_Level, UIEventKey);
        // Both events share SetOnlineData, and OnClose removes the same pair.
        GlobalEvent.AddEvent(E_PlayStateInfoRefresh.NetUserInfo, SetOnlineData);
        GlobalEvent.AddEvent(EVT.refreshCoin, SetOnlineData);
        AddOnClickListener("Tips", CloseTipsGotoLevel, UIEventKey);
        AddOnClickListener("Btn_GoToLevel", GoToLevel, UIEventKey);
        GetGameObject("Tips").SetActive(false);
        ViewScroll();
        // The handler ignores its argument, so null is passed for the first fill.
        SetOnlineData(null);
        RefreshOnlineInfo();
        GuideSyetem.Instance.Start();
        GoToLevel(null);

        DKVideoAds.Load();

    }

    /// <summary>
    /// Uses the default avatar sprite while there is no user info, otherwise downloads the avatar
    /// into HandImg. The balance always shows two decimals plus the localized unit; for example,
    /// 3.5 becomes "3.50".
    /// </summary>
    private void SetOnlineData(object[] objs)
    {
        if (NetSys.I.userInfo == null)
        {
            GetImage("HandImg").sprite = ResourceManager.Load<Sprite>("user-default");
        }
        else
            StartCoroutine(NetTool.I.GetImage(NetSys.I.userInfo.avatarurl, GetImage("HandImg")));
        SetTextMeshProUGUI("TMPMoney", Data.I.RedGlod.ToString("f2") +LanguageManager.GetContentByKey("AD/unit"));

    }

    public override void OnRefresh()
    {
        SetTextMeshProUGUI("TMPMoney", Data.I.RedGlod.ToString("f2") + LanguageManager.GetContentByKey("AD/unit"));
    }

    public override void OnClose()
    {
        GlobalEvent.RemoveEvent(E_PlayStateInfoRefresh.NetUserInfo, SetOnlineData);
        GlobalEvent.RemoveEvent(EVT.refreshCoin,SetOnlineData);
        base.OnClose();
    }

    private void RefreshOnlineInfo()
    {
        if (NetSys.I.userInfo == null)
            return;
        StartCoroutine(NetTool.I.GetImage(NetSys.I.userInfo.avatarurl, GetImage("HandImg")));
    }
    private void ViewScroll()
    {
        // Each row is 1080 by 480, scaled by Data.ViewRate().
        scrollView.defaultItemSize = new Vector2(1080,480 ) * Data.ViewRate();
        scrollView.SetUpdateFunc(UpdateFunc);
        scrollView.SetItemCountFunc(ItemCountFunc);
        // ChangeTap is handed to the scroll view, and UpdateData is called only after the update
        // and count functions are set.
        scrollView.UpdataView(ChangeTap);




        scrollView.UpdateData();
    }

    /// <summary>
    /// Fills one recycled row. It centres the row horizontally at x = (Screen.width * ViewRate -
    /// row width) / 2; a 1080-wide screen at rate 1 with a 1080-wide row gives 0. It passes the
    /// index to Item_Selection, then rebinds every button. RemoveAllListener runs first so a reused
    /// row does not keep handlers from its previous index. The index string is passed as each
    /// click's key.
    /// </summary>
    private void UpdateFunc(int index, RectTransform item)
    {

        int tmp = index;

        item.gameObject.SetActive(true);

        item.anchoredPosition = new Vector2(((Screen.width * Data.ViewRate()  )-item.sizeDelta.x)* 0.5f, item.anchoredPosition.y);

        StartCoroutine(SetState(item, tmp));
        item.GetComponent<UIBase>().RemoveAllListener();
        item.GetComponent<UIBase>().AddOnClickListener("Btn_State0", (bes) => {
            GameStatus2.OpenGetMoney(bes);
        },index.ToString());
        item.GetComponent<UIBase>().AddOnClickListener("Btn_State1_1", (bes) => {
            GameStatus2.OpenLuckyWD(bes);
        }, index.ToString());
        item.GetComponent<UIBase>().AddOnClickListener("Btn_State1_Lucky", (bes) =>
        {
            GameStatus2.OpenLuckyWD(bes);
        }, index.ToString());
        item.GetComponent<UIBase>().AddOnClickListener("Btn_State1_2", (bes) =>
        {
            GameStatus2.OpenUnlockRandomLevel(bes);
        }, index.ToString());
        item.GetComponent<UIBase>().AddOnClickListener("Btn_State3", (bes) =>
        {
            GameStatus2.TipsUnlock(bes);
        }, index.ToString());
        item.GetComponent<UIBase>().AddOnClickListener("Btn_State5", (bes) =>
        {
            OpenTipsGoToLevel(bes);
        }, index.ToString());

        item.GetComponent<UIBase>().AddOnClickListener("Btn_State1_NextLevel", (bes) =>
        {
            GameStatus2.ViewAD2OpenLevel(bes);
        }, index.ToString());
        item.GetComponent<UIBase>().AddOnClickListener("State0_Lucky_Btn", (bes) =>
        {
            GameStatus2.OpenLuckyWD(bes);
        }, index.ToString());
        item.GetComponent<UIBase>().AddOnClickListener("Btn_State2_Go", (bes) =>
        {
            GameStatus2.ViewAD2OpenLevel(bes);
        }, index.ToString());
        item.GetComponent<UIBase>().AddOnClickListener("Btn_State2_Lucky", (bes) =>
        {
            GameStatus2.OpenLuckyWD(bes);
        }, index.ToString());
        item.GetComponent<UIBase>().AddOnClickListener("Btn_State4_Unlock", (bes) =>
        {
            GameStatus2.ViewAD2ShortenTime(bes);
        }, index.ToString());

    }
    /// <summary>
    /// The bar opens once the content has scrolled past one row height. At rate 1, an offset of 500
    /// is more than 480, so it opens.
    /// </summary>
    private void ChangeTap()
    {
        if (GetRectTransform("Content").anchoredPosition.y > GetGameObject("CardLevelArea").GetComponent<AillieoUtils.ScrollView>().defaultItemSize.y)
        {
            OpenTapMoveArea();
        }
        else
        {
            CloseTapMoveArea();
        }
    }
    /// <summary>
    /// TransInfo runs at once when the coroutine starts, and the single yield only ends the
    /// coroutine a frame later.
    /// </summary>
    IEnumerator SetState(RectTransform rectTransform, int Index)
    {
        rectTransform.GetComponent<Item_Selection>().TransInfo(Index);
        yield return null;

    }


    /// <summary>
    /// Two rows more than there are levels in the level data.
    /// </summary>
    private int ItemCountFunc()
    {
        return PathData.AllJsonLevelData().data.Count + 2;
    }

    void OpenTapMoveArea()
    {

        if (tapState)
            return;
        AnimSystem.UguiMove(GetGameObject("TapMoveArea"), GetRectTransform("TapMoveArea").anchoredPosition, new Vector3(0, -200), 0.5f);
        tapState = true;
    }
    void CloseTapMoveArea()
    {
        if (!tapState)
            return;
        AnimSystem.UguiMove(GetGameObject("TapMoveArea"), GetRectTransform("TapMoveArea").anchoredPosition, new Vector3(0, 55), 0.5f);
        tapState = false;
    }

    /// <summary>
    /// While the random level is unlocked, shows the time left as hh:mm:ss; 1 h 5 min 3 s shows
    /// "01:05:03". A timer that has run out is pushed 12 hours ahead.
    /// </summary>
    void RefreshTimeEvent()
    {
        if (Data.I.RandomRefreshLevelUnlock)
        {
            TimeSpan span = Data.I.RandomRefreshTime - DateTime.Now;
            if (span > TimeSpan.Zero)
                SetTextMeshProUGUI("TMP_Time", span.ToString("hh\\:mm\\:ss"));
            else
                Data.I.RandomRefreshTime = DateTime.Now.AddHours(12);
        }
        else
            SetTextMeshProUGUI("TMP_Time", LanguageManager.GetContentByKey("UIStr/QXTY"));


    }

    string NextRandomLevel()
    {
        TimeSpan span = Data.I.RandomRefreshTime - DateTime.Now;
        return span.ToString();
    }


    public void OpenTipsGoToLevel(InputUIOnClickEvent inputUIOn)
    {
        GetGameObject("Tips").SetActive(true);

    }
    public void CloseTipsGotoLevel(InputUIOnClickEvent inputUIOn)
    {
        GetGameObject("Tips").SetActive(false);
    }
    /// <summary>
    /// LastLevelPlay of -1 means no last level. A value above UnlockLevel also falls back to
    /// UnlockLevel. Both branches reset it to -1, so the last-played jump happens once.
    /// </summary>
    public void GoToLevel(InputUIOnClickEvent inputUIOn)
    {
        if (Data.I.LastLevelPlay == -1 || Data.I.LastLevelPlay > Data.I.UnlockLevel)
        {
            scrollView.ScrollToDotween(Data.I.UnlockLevel);
            Data.I.LastLevelPlay = -1;
        }
        else
        {
            scrollView.ScrollToDotween(Data.I.LastLevelPlay);
            Data.I.LastLevelPlay = -1;
        }

        GetGameObject("Tips").SetActive(false);
    }
    /// <summary>
    /// Sends RefreshGameWDViewCard only when the 20-second period changes, not on every tick.
    /// </summary>
    private void ChangeCard()
    {
        if ((int)(Time.time / 20) != viewCardState)
        {
            viewCardState = (int)(Time.time / 20);
            GlobalEvent.DispatchEvent("RefreshGameWDViewCard", viewCardState);
        }

        // When the timer expires while unlocked, the flag is cleared and a new random level is
        // chosen. The level comes from Random.Range(max(count-10, UnlockLevel), count-1), whose
        // upper bound is exclusive. With 50 levels and UnlockLevel 30, the result is 40 to 48.
        if (Data.I.RandomRefreshTime < DateTime.Now && Data.I.RandomRefreshLevelUnlock)
        {
            Data.I.RandomRefreshTime = DateTime.Now.AddHours(12);
            Data.I.RandomRefreshLevelUnlock = false;
            var _baseRandomRefreshLevel = Data.I.RandomRefreshLevel;
            try
            {
                do
                {
                    // The pick is repeated while it equals the previous one. The retry stops once
                    // UnlockLevel reaches count-2, where the range holds at most one value.
                    Data.I.RandomRefreshLevel = UnityEngine.Random.Range(Mathf.Max(PathData.AllJsonLevelData().data.Count - 10, Data.I.UnlockLevel), PathData.AllJsonLevelData().data.Count - 1);
                }
                while ((_baseRandomRefreshLevel == Data.I.RandomRefreshLevel) && (Data.I.UnlockLevel < (PathData.AllJsonLevelData().data.Count - 2)));

            }
            catch (System.Exception) { }

        }
    }

    /// <summary>
    /// ChangeCard runs before RefreshTimeEvent, so an expired timer is handled there first.
    /// Vertical scrolling stays off while the guide is running.
    /// </summary>
    void Update()
    {
        if (time > 0.5f)
        {
            ChangeCard();
            RefreshTimeEvent();
            time = 0;
        }

        if (isNeedUpdata)
        {
            isNeedUpdata = false;
            ViewScroll();
            scrollView.ScrollToDotween(Data.I.UnlockLevel);

        }
        time += Time.deltaTime;
        scrollView.vertical = !GuideSyetem.Instance.IsStart;

    }

    /// <summary>
    /// Opens the random-level unlock while the random level is unlocked, otherwise the ad that
    /// opens a level.
    /// </summary>
    private void TopBtn_Level(InputUIEventBase inputUIOn)
    {
        if (Data.I.RandomRefreshLevelUnlock)
        {
            GameStatus2.OpenUnlockRandomLevel(null);
        }
        else
        {
            GameStatus2.ViewAD2OpenLevel(null);
        }
    }
}


/// <summary>
/// Every override is empty and does not call the base, so these items do nothing on drag, show,
/// hide or content assignment.
/// </summary>
public class ScrollItem_GameWD : AillieoUtils.ScrollItemWithRect
{
    public override void OnDrag()
    {

    }

    public override void OnHide()
    {

    }

    public override void OnShow()
    {

    }

    public override void SetContent(int index, Dictionary<string, object> data)
    {

    }
}
