/*
 * Invite progress window with five friend slots and a share button. OnOpen takes NetSys's friend
 * list and SetRefresh derives the count, the balance and the first entry not marked inactive.
 * RefreshView then redraws the avatars and places a pointer bubble over that slot. Every slot
 * button and the share button open ShareWindow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
public class Invite_FWindow : UIWindowBase
{
    /// <summary>
    /// Set in SetRefresh from userInfo.hongbao with float.Parse, which throws on text that is not a
    /// number.
    /// </summary>
    float _money;
    float _num;
    public List<UserData> list_userdata;
    /// <summary>
    /// One-based slot of the first entry whose inactive is false, or 0 when there is none.
    /// </summary>
    private int GrayPoint;
    public override void OnInit()
    {
        base.OnInit();
        GetButton("CloseBtn").onClick.AddListener(CloseThisWindow);
        // All five slot buttons share the same Share handler.
        for (int i = 0; i < 5; i++)
        {
            GetButton("AddPoint" + i).onClick.AddListener(Share);
        }
        GetButton("ShareBtn").onClick.AddListener(Share);
    }
    public override void OnOpen()
    {
        list_userdata = NetSys.I.list_userdata;
        SetRefresh(list_userdata);
    }
    void RefreshView()
    {
        GetTextProMesh("MoneyTxt").text = _money.ToString() + "<size=60>元";
        GetTextProMesh("BtnTxt").text = "邀请好友领取红包（" + _num.ToString() + "/5）";
        StartCoroutine(NetTool.I.GetImage(NetSys.I.userInfo.avatarurl, GetImage("HandImg")));
        // The avatars of an earlier refresh are removed from each slot before new ones are added.
        for (int i = 0; i < Mathf.Min(list_userdata.Count, 5); i++)
        {
            foreach (Transform old in GetImage("AddPoint" + i).transform) Destroy(old.gameObject);
            GameObject userImg = GameObject.Instantiate(ResourceManager.Load<GameObject>("UserFG"));
            userImg.transform.SetParent(GetImage("AddPoint" + i).transform, false);
            // Entries marked inactive get effect factor 0 and the rest get 1.
            userImg.transform.Find("Image/HandImg").GetComponent<Coffee.UIExtensions.UIEffect>().effectFactor = list_userdata[i].inactive ? 0 : 1;
            StartCoroutine(NetTool.I.GetImage(list_userdata[i].Usersprite, userImg.transform.Find("Image/HandImg").GetComponent<Image>()));

        }
        GetGameObject("BubbleFaiger").gameObject.SetActive(GrayPoint != 0);
        GetGameObject("TxtInactive").gameObject.SetActive(GrayPoint != 0);
        if (GrayPoint != 0)
        {
            // The bubble x is (GrayPoint - 1) * 190 + 80, so slot 3 gives 460. Its image flips to
            // -130 from the third slot on.
            GetGameObject("BubbleFaiger").GetComponent<RectTransform>().anchoredPosition = new Vector2((GrayPoint - 1) * 190 + 80, -170);
            GetGameObject("BubbleImg").GetComponent<RectTransform>().anchoredPosition = new Vector2(((GrayPoint - 1) > 1) ? -130 : 130, -45);
            GetGameObject("TxtInactive").GetComponent<RectTransform>().anchoredPosition = new Vector2((GrayPoint - 1) * 190 + 80, 0);

        }
    }
    /// <summary>
    /// Only the first five entries count. Those with inactive true add to _num, which is shown as
    /// n/5 on the button.
    /// </summary>
    public void SetRefresh(List<UserData> _list_hand)
    {
        _money = float.Parse(NetSys.I.userInfo.hongbao);
        _num = 0;
        GrayPoint = 0;
        for (int i = 0; i < Mathf.Min(_list_hand.Count, 5); i++)
        {
            if (_list_hand[i].inactive)
                _num++;
            if (!_list_hand[i].inactive && GrayPoint == 0)
                GrayPoint = i + 1;
        }
        list_userdata = _list_hand;
        // The loading overlay is closed before the view is redrawn.
        GlobalEvent.DispatchEvent(EVT.CloseNetLoading);
        RefreshView();
    }
    public void Share()
    {
        UIManager.OpenUIWindow<ShareWindow>();
    }
    public override void OnClose()
    {
        base.OnClose();
    }
}
