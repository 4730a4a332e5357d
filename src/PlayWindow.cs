/*
 * Runs one hidden-object level screen. SetLevel reads the level table and starts async
 * Addressables loads for the background and for each item sprite. When the last item load lands,
 * OnDownloadData builds the scene under root, fills the scroll list with items still to find,
 * plays the zoom-in and starts the guide and red packet timers. Taps arrive through GlobalEvent: a
 * hit collider goes to SetTrue, which records progress, strips the collider and removes the list
 * entry, and the level ends when the list empties; a miss goes to SetError. OnClose removes the
 * GlobalEvent handlers that OnOpen and OnInit add, and destroys root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AillieoUtils;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PlayWindow : UIWindowBase
{
    #region 传参
    /// <summary>
    /// Scroll list of items still to be found; ItemCountFunc and UpdateFunc feed it from Lit_Sp.
    /// </summary>
    private ScrollView scorll_Item;
    /// <summary>
    /// Level table set by ReadData and indexed by _levelNum when items are placed and looked up.
    /// </summary>
    private Lis_PSDData Lit_pSDDate;

    /// <summary>
    /// Sprites still to be found, the data source of the scroll list; GOTO removes entries, and an
    /// empty list ends the level.
    /// </summary>
    private List<Sprite> Lit_Sp;
    /// <summary>
    /// Keyed by load completion order, so key 0 is the first sprite to finish loading, not the
    /// first entry in the level data.
    /// </summary>
    private Dictionary<int, Sprite> Dic_SP;
    /// <summary>
    /// Background image object that parents the level's item objects; OnClose destroys it with its
    /// children.
    /// </summary>
    private GameObject root;
    public int _levelNum = 0;
    /// <summary>
    /// Misses since SetLevel; the fourth miss triggers PlayAvdio, whose callback sets it back to 0.
    /// </summary>
    private int _ErrorNum;
    /// <summary>
    /// Selects the red packet delay table: true uses state1, false uses state0.
    /// </summary>
    private bool _state;

    /// <summary>
    /// Smallest collider size in content pixels, so tiny items still get a tappable hit box.
    /// </summary>
    private Vector2 CldMin = new Vector2(85, 85);
    #endregion

    /// <summary>
    /// Inverse of the content zoom, set in EndDrag; true and tips icons are scaled by it so they
    /// keep their on-screen size at any zoom.
    /// </summary>
    private float _scoleChange;
    /// <summary>
    /// Sprite name to the list cell currently showing it; cells are recycled, so UpdateFunc
    /// overwrites entries.
    /// </summary>
    private Dictionary<string, GameObject> Dic_Item;
    private Sprite BG;

    private string[] DataName;
    /// <summary>
    /// Counts successful item loads; when it reaches the level's entry count, OnDownloadData builds
    /// the scene. Failed loads are logged and not counted.
    /// </summary>
    private int index_down = 0;

    /// <summary>
    /// Every loaded sprite of the level, found or not; FindSprite reads it to place items in
    /// LevelCreater.
    /// </summary>
    private IList<Sprite> s;
    private GameObject hideObj;

    /// <summary>
    /// Blocks Tap1, Tap2 and Pinching; set for 1.5 after a miss, and left set once the last item is
    /// found.
    /// </summary>
    private bool IsControlLock = false;

    /// <summary>
    /// When true, SetError ignores misses.
    /// </summary>
    public bool DotError = false;

    #region CreatRedpag

    private UIBase redPag;
    private TimerEvent timers;

    /// <summary>
    /// Delays handed to Timer.DelayCallBack before each red packet, indexed by _redpagN; for
    /// example the third packet (_redpagN 2) waits 360 with _state false and 240 with it true.
    /// </summary>
    private int[] state0 = new[] {15, 180, 360, 540, 720};
    private int[] state1 = new[] {5, 120, 240, 360, 480};
    /// <summary>
    /// Number of red packets claimed; InitRedpagTimeEvent stops scheduling once it passes 4, so
    /// five packets can be claimed.
    /// </summary>
    private int _redpagN;

    #endregion

    #region 引导性Tips界面

    private UIBase tipsParent;
    private TimerEvent tipsWaitEvent;
    /// <summary>
    /// Length of the camera pan in Update_SensorShowHide, and the cap on how long it runs.
    /// </summary>
    private float _Time = 1;

    private UIBase _TipsUI;
    private TimerEvent _TipsTimeEvent;

    /// <summary>
    /// Item the current hint points to; while TouchMask is shown, SetTrue accepts only this item.
    /// </summary>
    private string TipsItemName;

    #endregion

    #region 钥匙探测器

    private AnimData Time_SensorShowHide;
    /// <summary>
    /// Serialized snapshot of the level's progress taken by NeedClearLevelData and restored by
    /// TryOutLevel.
    /// </summary>
    private string levelData;

    #endregion

    /// <summary>
    /// Guide animation handlers are registered once here rather than in OnOpen; OnClose removes
    /// them.
    /// </summary>
    public override void OnInit()
    {
        scorll_Item = GetGameObject("Scorll_Item").GetComponent<ScrollView>();

        GlobalEvent.AddEvent("guide_scale", ScoleAni);
        GlobalEvent.AddEvent("guide_move", MoveAni);
    }

    public override void OnOpen()
    {
        // Raycasts stay blocked until the guide record Control_3 exists; MoveAni turns them back
        // on when the guide's move animation ends.
        if (!GuideIsActive()) m_uiRoot.GetComponent<CanvasGroup>().blocksRaycasts = false;

        // An empty list lets ItemCountFunc answer before SetLevel has loaded any sprites.
        Lit_Sp = new List<Sprite>();

        AddOnClickListener("Btn_Invite", GameStatus2.OpenInviteWD);
        AddOnClickListener("Btn_Pause", GameStatus2.OpenPauseWD);
        AddOnClickListener("Btn_WithDraw", GameStatus2.OpenWithDrawWD);
        GlobalEvent.AddEvent(E_TouchAction.Tap1, Tap1);
        GlobalEvent.AddEvent(E_TouchAction.Tap2, Tap2);
        GlobalEvent.AddEvent(E_TouchAction.Pinching, Pinching);
        GlobalEvent.AddEvent(E_TouchAction.DragEnd2, EndDrag);
        GlobalEvent.AddEvent(E_PlayStateInfoRefresh.NetUserInfo, SetOnlineData);
        GlobalEvent.AddEvent(EVT.refreshCoin, SetOnlineData);
        GlobalEvent.AddEvent("TipsIcon", ShowSolution);

        AddBeginDragListener("GameArea", CloseTips);
        AddEndDragListener("GameArea", s => { GuideSyetem.Instance.Next(); });
        AddBeginDragListener("Scorll_Item", CloseTips);

        AddEventListener(E_WDRefresh.PlayWD);

        // Fills the avatar and money text at once instead of waiting for the first refresh event.
        SetOnlineData(null);

        IsControlLock = false;
    }

    public override void Liuhai()
    {
        // The height to width ratio; a tall portrait screen such as 2340/1080 (2.17) falls
        // outside the range and returns early.
        var b = (float)Screen.height / Screen.width;
        if (b < 0.55 || b > 1.8) return;

        // IsValidArea and GetRandomVC read TapBG's height, so this 75 shrink also widens the band
        // where taps and red packets are accepted.
        GetRectTransform("TapBG").sizeDelta -= new Vector2(0, 75);
        GetRectTransform("TapArea").anchoredPosition += new Vector2(0, 75);
    }

    /// <summary>
    /// Resizes each item collider under the content for the current zoom so the on-screen hit box
    /// is at least CldMin. At content scale 0.5 a 60x40 item has neither side over 85, so it gets
    /// 2*(85,85) = 170x170 local, 85x85 on screen; a 200x50 item keeps its own size, doubled to
    /// 400x100.
    /// </summary>
    public void EndDrag(object[] objs)
    {
        var obj = GetRectTransform("SV_Content").GetComponentsInChildren<BoxCollider2D>();

        for (var i = 0; i < obj.Length; i++)
        {
            // Recomputed inside the loop, so with no colliders _scoleChange keeps its old value.
            _scoleChange = 1 / GetRectTransform("SV_Content").localScale.x;

            // Either side over the minimum is enough to keep the item's own size on both axes.
            bool comMin = obj[i].gameObject.GetComponent<RectTransform>().sizeDelta.x > CldMin.x ||
                          obj[i].gameObject.GetComponent<RectTransform>().sizeDelta.y > CldMin.y;
            obj[i].size = 1 / GetRectTransform("SV_Content").localScale.x *
                          (comMin ? obj[i].GetComponent<RectTransform>().sizeDelta : CldMin);
        }
    }

    /// <summary>
    /// Starts the level: the loads fired here finish later, and the scene is built in
    /// OnDownloadData, not in this call. ReadData must run first because LevelCreater and
    /// FindVector index Lit_pSDDate.
    /// </summary>
    public void SetLevel(int index, bool isMoneyState = false)
    {
        _levelNum = index;
        _ErrorNum = 0;
        //赋值关卡基础数据
        ReadData();
        SetLevelBG(_levelNum);
        GetAllLevelData(_levelNum);

        // Hides TouchUnlock after 0.3 so the level becomes touchable.
        SWTouchControl(false);

        MonoSingleton<Data>.Instance.LastLevelPlay = _levelNum;
    }

    public override void OnClose()
    {
        try
        {
            if (Timer.GetIsExistTimer(tipsWaitEvent.m_timerName)) Timer.DestroyTimer(tipsWaitEvent);
        }
        catch (Exception e)
        {
        }

        ClearAllTimeEvent();

        // Item objects, true icons and tips icons are parented under root, so this removes them
        // together.
        Destroy(root);

        GlobalEvent.RemoveEvent(E_TouchAction.Tap1, Tap1);
        GlobalEvent.RemoveEvent(E_TouchAction.Tap2, Tap2);
        GlobalEvent.RemoveEvent(E_PlayStateInfoRefresh.NetUserInfo, SetOnlineData);
        GlobalEvent.RemoveEvent(EVT.refreshCoin, SetOnlineData);
        GlobalEvent.RemoveEvent("TipsIcon", ShowSolution);
        GlobalEvent.RemoveEvent(E_TouchAction.Pinching, Pinching);
        GlobalEvent.RemoveEvent(E_TouchAction.DragEnd2, EndDrag);

        GlobalEvent.RemoveEvent("guide_scale", ScoleAni);
        GlobalEvent.RemoveEvent("guide_move", MoveAni);

        CleanItem();
    }

    private void LateUpdate()
    {
        // TouchUnlock should be active exactly when JustUI reports false; this acts only when the
        // two disagree and flips TouchUnlock to match.
        if (UIManager.JustUI("PlayWindow", "GuideWindow") == GetGameObject("TouchUnlock").activeSelf)
            SWTouchControl(!UIManager.JustUI("PlayWindow", "GuideWindow"));
    }

    private void SetOnlineData(object[] objs)
    {
        if (MonoSingleton<NetSys>.Instance.userInfo == null)
        {
            // With no logged-in user a local default avatar is shown; otherwise the avatar URL is
            // fetched in a coroutine.
            GetImage("HandImg").sprite = ResourceManager.Load<Sprite>("user-default");
        }
        else
        {
            StartCoroutine(MonoSingleton<NetTool>.Instance.GetImage(MonoSingleton<NetSys>.Instance.userInfo.avatarurl,
                GetImage("HandImg")));
        }

        // Balance with two decimals followed by the localized unit, for example 3.5 becomes "3.50"
        // plus the unit.
        SetTextMeshProUGUI("TMPMoney",
            $"{MonoSingleton<Data>.Instance.RedGlod.ToString("f2")}{LanguageManager.GetContentByKey("AD/unit")}");
    }

    /// <summary>
    /// Builds the scene for a level: root gets the background sprite at native size, and the items
    /// become children placed relative to the background. BG comes from a separate load that is not
    /// awaited here.
    /// </summary>
    void LevelCreater(int index)
    {
        root = null;
        root = new GameObject(Lit_pSDDate.data[index].Name);
        root.transform.SetParent(GetGameObject("SV_Content").transform);
        var rect0 = root.AddComponent<RectTransform>();
        root.AddComponent<Image>().sprite = BG;
        root.GetComponent<Image>().SetNativeSize();
        rect0.localScale = Vector3.one;
        rect0.anchoredPosition = Vector2.zero;
        // The content is sized to the background, which Climp uses to bound panning.
        root.transform.parent.GetComponent<RectTransform>().sizeDelta = rect0.sizeDelta;
        // Item positions in the data are relative to this background point and scaled by 100; an
        // item at (3.2, 1.5) with background (2.0, 1.0) lands at (120, 50).
        Vector2 bgD = new Vector2(Lit_pSDDate.data[index].BgData.x, Lit_pSDDate.data[index].BgData.y);
        for (var i = 0; i < Lit_pSDDate.data[index].data.Count; i++)
        {
            if (Lit_pSDDate.data[index].data[i].item != "bg")
            {
                // Objects and sprites are named as the 1-based level number, an underscore and the
                // item name, so item "cup" at _levelNum 0 becomes "1_cup".
                var go = CreateNewOBJItem((1 + _levelNum) + "_" + Lit_pSDDate.data[index].data[i].item)
                    .gameObject;
                go.transform.SetParent(root.transform);
                go.AddComponent<Image>().sprite =
                    FindSprite((1 + _levelNum) + "_" + Lit_pSDDate.data[index].data[i].item);
                go.GetComponent<Image>().SetNativeSize();
                go.GetComponent<RectTransform>().anchoredPosition =
                    (Trans2Data(Lit_pSDDate.data[index].data[i].item) - bgD) * 100;
                go.GetComponent<RectTransform>().localScale = Vector3.one;
                // Items already recorded as found get no collider, so tapping them again does not
                // register as a hit.
                if (!IsHaveItem((1 + _levelNum) + "_" + Lit_pSDDate.data[index].data[i].item))
                    go.AddComponent<BoxCollider2D>().size = go.GetComponent<RectTransform>().sizeDelta;
                go.SetLayer(8);
            }
        }
    }

    void ViewScroll()
    {
        // A new map per level, so cells from the previous level are dropped.
        Dic_Item = new Dictionary<string, GameObject>();

        scorll_Item.SetUpdateFunc(UpdateFunc);
        scorll_Item.SetItemCountFunc(ItemCountFunc);

        scorll_Item.UpdateData();
    }

    /// <summary>
    /// Fills a recycled list cell with the sprite at index, fits its icon into a 112 box and wires
    /// its tap to OpenTips.
    /// </summary>
    void UpdateFunc(int index, RectTransform item)
    {
        item.gameObject.SetActive(true);

        //显示物体
        item.GetComponent<Image>().sprite = Lit_Sp[index];
        item.GetComponent<UIBase>().GetImage("ItemIMG").sprite = Lit_Sp[index];
        item.GetComponent<UIBase>().GetImage("ItemIMG").SetNativeSize();
        var size = item.GetComponent<UIBase>().GetImage("ItemIMG").GetComponent<RectTransform>()
            .sizeDelta;
        // Keeps the aspect ratio while making the longer side 112: a 224x100 sprite becomes
        // 112x50, and a 50x200 sprite becomes 28x112.
        Vector2 b = size.x / size.y < 1 ? size * (112 / size.y) : size * (112 / size.x);
        item.GetComponent<UIBase>().GetImage("ItemIMG").GetComponent<RectTransform>().sizeDelta =
            b;

        // Hints are closed on a refilled cell, since the cell may have shown a different item
        // before.
        item.GetComponent<UIBase>().GetGameObject("A_Tips").SetActive(false);
        // A recycled cell drops its old tip listener before the new one is added.
        item.GetComponent<Button>().onClick.RemoveAllListeners();
        item.GetComponent<Button>().onClick.AddListener(() => { OpenTips(item.GetComponent<UIBase>()); });

        //记录物体
        if (Dic_Item.ContainsKey(Lit_Sp[index].name))
            Dic_Item[Lit_Sp[index].name] = item.gameObject;
        else
            Dic_Item.Add(Lit_Sp[index].name, item.gameObject);
    }

    int ItemCountFunc()
    {
        return Lit_Sp.Count;
    }

    /// <summary>
    /// Loads the level background; LevelBGLoading stores it in BG when the load succeeds.
    /// </summary>
    void SetLevelBG(int index)
    {
        Addressables.LoadAssetAsync<Sprite>(PathData.GetpathStr(PathData.AllJsonLevelData().data[index].Name, "bg"))
            .Completed += LevelBGLoading;
    }

    void LevelBGLoading(AsyncOperationHandle<Sprite> obj)
    {
        switch (obj.Status)
        {
            case AsyncOperationStatus.None:
                Debug.Log("BG丢失");
                break;
            case AsyncOperationStatus.Succeeded:
                BG = obj.Result;
                break;
            case AsyncOperationStatus.Failed:
                Debug.Log("数据加载失败");
                break;
        }
    }

    /// <summary>
    /// Fires one load per entry of the level, the "bg" entry included, and resets the collections
    /// that LevelLoading fills.
    /// </summary>
    void GetAllLevelData(int index)
    {
        DataName = new string[PathData.AllJsonLevelData().data[index].data.Count];
        s = new List<Sprite>();
        for (var i = 0; i < PathData.AllJsonLevelData().data[index].data.Count; i++)
        {
            DataName[i] =
                PathData.GetpathStr(PathData.AllJsonLevelData().data[index].Name,
                    PathData.AllJsonLevelData().data[index].data[i].item);
            Addressables.LoadAssetAsync<Sprite>(DataName[i]).Completed += LevelLoading;
        }

        Dic_SP = new Dictionary<int, Sprite>();
        Lit_Sp = new List<Sprite>();
        index_down = 0;
    }

    /// <summary>
    /// Stores each loaded sprite; Lit_Sp gets it only if it is not recorded as found and not
    /// already listed, while s gets every sprite. Reaching the entry count triggers OnDownloadData.
    /// </summary>
    void LevelLoading(AsyncOperationHandle<Sprite> obj)
    {
        switch (obj.Status)
        {
            case AsyncOperationStatus.None:
                Debug.Log("BG丢失");
                break;
            case AsyncOperationStatus.Succeeded:
                Dic_SP.Add(index_down, obj.Result);
                if (!IsHaveItem(obj.Result.name) &&
                    !Lit_Sp.Exists(x => x == obj.Result)) Lit_Sp.Add(obj.Result);
                index_down++;
                s.Add(obj.Result);
                if (index_down == PathData.AllJsonLevelData().data[_levelNum].data.Count) OnDownloadData();

                break;
            case AsyncOperationStatus.Failed:
                Debug.Log("数据加载失败");
                break;
        }
    }

    /// <summary>
    /// Runs once the item sprites are in: builds the scene and list, zooms in, then sizes colliders
    /// for the new zoom and starts the guide a moment later.
    /// </summary>
    void OnDownloadData()
    {
        LevelCreater(_levelNum);
        ViewScroll();

        OpenLevelAni(delegate
        {
            EndDrag(null);

            Timer.DelayCallBack(1, s => { GuideSyetem.Instance.Start(); });
        });

        // The red packet schedule starts only through this PlayStutes callback.
        PlayStutes.LockLevelRedPagOpenWay(() => { InitRedpagTimeEvent(); });
    }

    void ReadData()
    {
        Lit_pSDDate = PathData.AllJsonLevelData();
    }

    /// <summary>
    /// Returns the first entry whose item name matches, or null when none does.
    /// </summary>
    ItemData FindVector(string name)
    {
        for (var i = 0; i < Lit_pSDDate.data[_levelNum].data.Count; i++)
            if (Lit_pSDDate.data[_levelNum].data[i].item == name)
                return Lit_pSDDate.data[_levelNum].data[i];
        return null;
    }

    Vector2 Trans2Data(string name)
    {
        var item = FindVector(name);
        // Assumes the name exists in the level data; a null entry would throw on item.x.
        return new Vector2(item.x, item.y);
    }

    /// <summary>
    /// Linear search by sprite name; returns null when no loaded sprite matches.
    /// </summary>
    Sprite FindSprite(string spriteName)
    {
        for (var i = 0; i < s.Count; i++)
            if (s[i].name == spriteName)
                return s[i];
        return null;
    }

    /// <summary>
    /// Scrolls the list to the found sprite, remembers its cell in hideObj and removes it from the
    /// list. Lit_Sp holds no duplicates, so at most one entry matches.
    /// </summary>
    void GOTO(string name)
    {
        for (var i = 0; i < Lit_Sp.Count; i++)
            if (Lit_Sp[i].name == name)
            {
                GOTO(i);
                hideObj = Dic_Item[Lit_Sp[i].name];
                DestoryItemIcon(Lit_Sp[i]);
            }
    }

    void GOTO(int index)
    {
        scorll_Item.ScrollTo(index);
    }

    /// <summary>
    /// Drops a found item and refreshes the list. When the list empties, the next level is unlocked
    /// only if this is the highest unlocked level; from index 3 on a 10-minute wait is also set, so
    /// finishing level 5 gives UnlockLevel 6 and a time 10 minutes from now.
    /// </summary>
    void DestoryItemIcon(Sprite SP)
    {
        Lit_Sp.Remove(SP);
        scorll_Item.UpdateData();
        if (Lit_Sp.Count <= 0)
        {
            if (_levelNum == MonoSingleton<Data>.Instance.UnlockLevel)
            {
                if (_levelNum < 3) MonoSingleton<Data>.Instance.UnlockLevel++;
                else
                {
                    MonoSingleton<Data>.Instance.UnlockLevel++;
                    MonoSingleton<Data>.Instance.NextLevelUnlockTime = DateTime.Now.AddMinutes(10);
                }
            }

            // PlayStutes picks one of two endings: a red packet window followed by the success
            // window, or the success window alone.
            PlayStutes.LockLevelRedPagOpenWay(() =>
            {
                UIManager.OpenUIWindow<RedPagWindow>().OnOpenState(1, false, delegate
                {
                    UIManager.OpenUIWindow<SucceedWindow>();
                });
            }, () => { UIManager.OpenUIWindow<SucceedWindow>(); });

            // Ignores further taps once the level is complete.
            IsControlLock = true;
            ClearRedPag();
        }
    }

    /// <summary>
    /// Showing TouchUnlock happens at once, while hiding it waits 0.3.
    /// </summary>
    void SWTouchControl(bool ison)
    {
        if (!ison)
        {
            Timer.DelayCallBack(0.3f, objs => { GetGameObject("TouchUnlock").SetActive(false); });
        }
        else GetGameObject("TouchUnlock").SetActive(true);
    }

    private void Pinching(object[] objs)
    {
        if (IsControlLock) return;
    }

    /// <summary>
    /// A double tap inside the play band toggles the content zoom between 1 and Data.ScreenRate(),
    /// then resizes colliders for the new zoom.
    /// </summary>
    void Tap2(object[] objs)
    {
        if (GuideSyetem.Instance.IsStart) return;
        if (GetGameObject("TouchMask").activeSelf) return;
        if (GetGameObject("TouchUnlock").activeSelf) return;
        if (IsControlLock) return;

        // Element 0 is the screen position of the tap.
        var vc = (Vector2) objs[0];

        if (!IsValidArea(vc)) return;

        GetRectTransform("SV_Content").localScale =
            GetRectTransform("SV_Content").localScale == Vector3.one * Data.ScreenRate()
                ? Vector3.one
                : Vector3.one * Data.ScreenRate();

        EndDrag(null);
    }

    /// <summary>
    /// Element 0 is the screen position and element 1 the collider that was hit, or null for a
    /// miss; hits tagged "UI" are ignored.
    /// </summary>
    void Tap1(object[] objs)
    {
        if (IsControlLock) return;
        if (MonoSingleton<ADEventControl>.Instance.ADisShow) return;

        var vc = (Vector2) objs[0];
        var hit = (Collider2D) objs[1];

        if (hit == null)
        {
            SetError(vc);
        }
        else
        {
            if (hit.gameObject.tag != "UI") SetTrue(hit.gameObject);
        }
    }

    #region 控制序列

    /// <summary>
    /// Locks input for 1.5 after a miss; the lock is not applied while an ad is showing.
    /// </summary>
    void OpenControlLock()
    {
        if (MonoSingleton<ADEventControl>.Instance.ADisShow) return;
        IsControlLock = true;
        Timer.DelayCallBack(1.5f, objs => { IsControlLock = false; });
    }

    /// <summary>
    /// True when the tap lies between the bottom bar and the top bar: with a 1920 screen, TapBG 200
    /// and DownBG 150, y must be between 150 and 1720.
    /// </summary>
    bool IsValidArea(Vector2 vc)
    {
        return vc.y < Screen.height - GetRectTransform("TapBG").sizeDelta.y &&
               vc.y > GetRectTransform("DownBG").sizeDelta.y;
    }

    /// <summary>
    /// Handles a miss: outside the guide, masks and the top and bottom bars it vibrates, counts the
    /// miss, shows an error icon at the tap for 1.5 and locks input.
    /// </summary>
    void SetError(Vector2 vc)
    {
        if (DotError) return;

        if (GuideSyetem.Instance.IsStart) return;
        if (GetGameObject("TouchUnlock").activeSelf) return;
        if (GetGameObject("TouchMask").activeSelf) return;

        if (!IsValidArea(vc)) return;

        AudioPlayManager.PlayVibrate();

        _ErrorNum++;

        if (_ErrorNum == 4) PlayAvdio(() => { _ErrorNum = 0; });

        AudioPlayManager.PlaySFX2D("ErrorIconVFX");

        var ErrorIcon = CreateItem("ErrorIcon", gameObject);
        // Converts the tap from screen space into the window's local space so the icon appears
        // under the finger.
        ErrorIcon.GetComponent<RectTransform>().anchoredPosition =
            ScreenToUI(gameObject.transform as RectTransform, vc, UIManager.GetCamera(cameraKey));
        OpenControlLock();

        DestroyItem(ErrorIcon, 1.5f);
    }

    /// <summary>
    /// Handles a hit on an item. During the guide only the FindItem stage and the item in
    /// MaskIconName are accepted; while the hint mask is up only TipsItemName is.
    /// </summary>
    void SetTrue(GameObject obj)
    {
        Debug.Log("正确点击" + obj.gameObject.name);

        if (GuideSyetem.Instance.IsStart && !GuideSyetem.Instance.GuideStage("FindItem")) return;
        if (GuideSyetem.Instance.IsStart && obj.name != MonoSingleton<Data>.Instance.MaskIconName) return;

        if (GetGameObject("TouchMask").activeSelf && obj.name != TipsItemName) return;

        GuideSyetem.Instance.Next();

        HideSolution();
        // Restarts the idle timer that opens a hint after 10 without a find.
        TipsWait();

        AudioPlayManager.PlaySFX2D("TrueIconVFX");

        GameObject TrueIcon = CreateItem("TrueIcon", obj);

        TrueIcon.transform.SetParent(obj.transform.parent);
        TrueIcon.transform.SetAsFirstSibling();
        // Scaled by the inverse zoom so the icon keeps its size on screen.
        TrueIcon.transform.GetComponent<RectTransform>().localScale = Vector3.one * _scoleChange;

        // Progress is saved by object name before the collider is removed, so a reload of this
        // level skips the item.
        SaveTab(obj.name);
        DestroyItem(TrueIcon, 1.3f);
        if (obj.gameObject != null)
            Destroy(obj.gameObject.GetComponent<BoxCollider2D>());

        // Goes by the sprite name, which must match the list sprite's name for the entry to be
        // removed.
        GOTO(obj.GetComponent<Image>().sprite.name);
    }

    #endregion

    #region 随机红包

    /// <summary>
    /// True once the guide record Control_3 exists; red packets and idle hints wait for it.
    /// </summary>
    private bool GuideIsActive()
    {
        return RecordManager.GetBoolRecord("GuideRecord", "Control_3");
    }

    /// <summary>
    /// Schedules the next red packet from the delay table; clearing first keeps a single pending
    /// timer in timers.
    /// </summary>
    void InitRedpagTimeEvent()
    {
        if (_redpagN > 4) return;
        ClearAllTimeEvent();
        timers = Timer.DelayCallBack(_state ? state1[_redpagN] : state0[_redpagN], CreateRedpag);
    }

    /// <summary>
    /// Picks a random screen point 80 inside the edges and the top and bottom bars; the x call uses
    /// integer bounds, so Screen.width - 80 itself is excluded.
    /// </summary>
    Vector2 GetRandomVC()
    {
        var y = Random.Range(GetRectTransform("DownBG").sizeDelta.y + 80,
            Screen.height - GetRectTransform("TapBG").sizeDelta.y - 80);

        return new Vector2(Random.Range(80, Screen.width - 80), y);
    }

    /// <summary>
    /// Shows a red packet icon, creating it on first use and moving it to a new random spot when
    /// reused. It hides after 13, then comes back 30 later until claimed; claiming opens the red
    /// packet window and schedules the next one from the table.
    /// </summary>
    void CreateRedpag(params object[] objs)
    {
        if (!GuideIsActive()) return;

        if (redPag == null)
        {
            redPag = CreateItem("RedPagIcon", m_uiRoot);

            redPag.GetComponent<RectTransform>().anchoredPosition = GetRandomVC();

            redPag.GetButton("red").onClick.AddListener(() =>
            {
                UIManager.OpenUIWindow<RedPagWindow>().OnOpenState(1, true);
                redPag.gameObject.SetActive(false);

                _redpagN++;
                InitRedpagTimeEvent();
            });
        }
        else if (!redPag.gameObject.activeSelf)
        {
            redPag.gameObject.SetActive(true);
            redPag.GetComponent<RectTransform>().anchoredPosition = GetRandomVC();
        }

        // The hide timer replaces the pending one, so timers holds whichever step comes next.
        ClearAllTimeEvent();
        timers = Timer.DelayCallBack(13, _hide =>
        {
            redPag.gameObject.SetActive(false);

            ClearAllTimeEvent();
            timers = Timer.DelayCallBack(30, obj => { CreateRedpag(); });
        });
    }

    void ClearAllTimeEvent()
    {
        if (timers != null && Timer.GetIsExistTimer(timers.m_timerName))
            Timer.DestroyTimer(timers);
    }

    /// <summary>
    /// Hides the icon through the same PlayStutes gate that started the red packets.
    /// </summary>
    void ClearRedPag()
    {
        PlayStutes.LockLevelRedPagOpenWay(() =>
        {
            if (redPag != null && redPag.gameObject != null) redPag.gameObject.SetActive(false);
        });
    }

    #endregion

    #region 引导性Tips界面

    /// <summary>
    /// Opens the hint bubble on a list cell. While the guide window is open, the tap is routed to
    /// the guide instead, with "[0]" appended to the item's sprite name.
    /// </summary>
    void OpenTips(UIBase item)
    {
        HideSolution();

        if (UIManager.CoexistUI("PlayWindow", "GuideWindow"))
        {
            UIManager.GetUI<GuideWindow>().ItemName = item.GetComponent<Image>().sprite.name + "[0]";
            MonoSingleton<Data>.Instance.MaskIconName = item.GetComponent<Image>().sprite.name;
            GuideSyetem.Instance.Next();
            return;
        }

        // Only one bubble is open at a time; tipsParent tracks the cell showing it.
        if (tipsParent == null)
        {
            tipsParent = item;
            item.GetGameObject("A_Tips").SetActive(true);
        }
        else if (tipsParent != item)
        {
            tipsParent.GetGameObject("A_Tips").SetActive(false);
            tipsParent = item;
            item.GetGameObject("A_Tips").SetActive(true);
        }
        else item.GetGameObject("A_Tips").SetActive(true);

        // Shifts the bubble against the cell's x position and clamps it to ±140; at ScreenRate 0.8
        // and position x 2 the offset is -2*65*0.2*2 = -52.
        item.SetAnchoredPosition("BubbleIMG",
            Mathf.Clamp(-item.GetGameObject("A_Tips").transform.position.x * 65 * (1 - Data.ScreenRate()) * 2, -140,
                140));

        AnimSystem.Scale(item.GetGameObject("A_Tips"), Vector3.zero, Vector3.one, 0.3f);
    }

    void CloseTips(InputUIOnBeginDragEvent inputUIOn)
    {
        CloseTips();
    }

    /// <summary>
    /// Shrinks the open bubble over 0.4, then deactivates it; the null check covers a close that
    /// already cleared tipsParent.
    /// </summary>
    void CloseTips()
    {
        if (tipsParent != null)
            AnimSystem.Scale(tipsParent.GetGameObject("A_Tips"), Vector3.one, Vector3.zero, 0.4f,
                InterpType.Default, false, RepeatType.Once, -1, 0, delegate
                {
                    if (tipsParent == null) return;
                    tipsParent.GetGameObject("A_Tips").SetActive(false);
                    tipsParent = null;
                });
    }

    /// <summary>
    /// When the idle timer fires, opens a hint on the first list cell; with an empty list the timer
    /// is destroyed instead.
    /// </summary>
    void OpenFristItemTips(params object[] objs)
    {
        if (GetGameObject("Scroll_Item_Content").transform.childCount > 0)
        {
            if (GuideSyetem.Instance.IsStart) return;
            if (GuideIsActive())
                OpenTips(GetGameObject("Scroll_Item_Content").transform.GetChild(0).GetComponent<UIBase>());
        }
        else Timer.DestroyTimer(tipsWaitEvent);
    }

    /// <summary>
    /// Restarts the 10-second idle timer that calls OpenFristItemTips.
    /// </summary>
    void TipsWait(params object[] objs)
    {
        if (Timer.m_timers.Contains(tipsWaitEvent) && tipsWaitEvent != null)
            Timer.DestroyTimer(tipsWaitEvent);
        tipsWaitEvent = Timer.DelayCallBack(10f, OpenFristItemTips);
    }

    /// <summary>
    /// Handles a hint request for the item named in objs[0]: places a tips icon behind each
    /// matching item under root, brings it into view and removes it after 10.
    /// </summary>
    void ShowSolution(params object[] objs)
    {
        HideSolution();
        CloseTips();
        var itemName = (string) objs[0];

        TipsItemName = itemName;

        for (var i = root.transform.childCount - 1; i >= 0; i--)
        {
            if (itemName == root.transform.GetChild(i).name)
            {
                _TipsUI = CreateItem("TipsIcon", root.transform.GetChild(i).gameObject);

                _TipsUI.transform.SetParent(root.transform.GetChild(i).gameObject.transform.parent);
                _TipsUI.transform.SetAsFirstSibling();
                _TipsUI.transform.GetComponent<RectTransform>().localScale = Vector3.one * _scoleChange;

                SensorShowHideState(_TipsUI.gameObject);

                _TipsTimeEvent = Timer.DelayCallBack(10f,
                    ob => { if (_TipsUI != null) DestroyItem(_TipsUI); });
            }
        }
    }

    /// <summary>
    /// Also removes the mask, then the tips icon and its pending removal timer.
    /// </summary>
    void HideSolution()
    {
        CloseTipsMask();

        if (_TipsUI == null) return;

        if (_TipsUI != null)
        {
            if (Timer.GetIsExistTimer(_TipsTimeEvent.m_timerName)) Timer.DestroyTimer(_TipsTimeEvent);
            DestroyItem(_TipsUI);
        }
    }

    /// <summary>
    /// Shows the mask that highlights target; while it is active, Tap2 and SetError ignore input.
    /// </summary>
    void OpenTipsMask(RectTransform target)
    {
        GetGameObject("TouchMask").SetActive(true);

        GetGameObject("TouchMask").GetComponent<CircleGuidanceController>()
            .SetTarget(target, false, 0.1f, m_canvas);
    }

    void CloseTipsMask()
    {
        GetGameObject("TouchMask").SetActive(false);
    }

    /// <summary>
    /// If the hinted item is off screen or behind a bar, pans to it first and opens the mask
    /// afterwards; otherwise opens the mask now. Movement is clamped during the pan.
    /// </summary>
    public void SensorShowHideState(GameObject posW)
    {
        GetScrollRect("S_View").movementType = ScrollRect.MovementType.Clamped;
        Vector3 posToScreen = UIManager.GetCamera(cameraKey).WorldToScreenPoint(posW.transform.position);

        if (posToScreen.z < 0 || posToScreen.x < 0 || posToScreen.x > Screen.width ||
            posToScreen.y < GetRectTransform("DownBG").sizeDelta.y ||
            posToScreen.y > Screen.height - GetRectTransform("TapBG").sizeDelta.y)
        {
            StartCoroutine(Update_SensorShowHide(posW));
        }
        else
        {
            OpenTipsMask(GetItemByIndex("TipsIcon", 1).RectTransform);
        }
    }

    /// <summary>
    /// Stricter than the check in SensorShowHideState, requiring a 100 margin; an exception counts
    /// as out of view, so panning continues until time runs out.
    /// </summary>
    bool Iosn_SensorShowHideState(GameObject posW)
    {
        try
        {
            Vector3 posToScreen = UIManager.GetCamera(cameraKey).WorldToScreenPoint(posW.transform.position);

            return posToScreen.z < 0 || posToScreen.x < 100 || posToScreen.x > Screen.width - 100 ||
                   posToScreen.y < GetRectTransform("DownBG").sizeDelta.y + 100 ||
                   posToScreen.y > Screen.height - GetRectTransform("TapBG").sizeDelta.y - 100;
        }
        catch (Exception e)
        {
            return true;
        }
    }

    /// <summary>
    /// Clamps a content position so the content stays within half its overflow past the view;
    /// content 3000 wide at scale 0.5 on a 1080 screen gives (1500-1080)/2 = 210, so x stays within
    /// ±210.
    /// </summary>
    Vector2 Climp(Vector2 vec2)
    {
        Vector2 v = Vector2.zero;

        v.x = Mathf.Clamp(vec2.x, -(GetRectTransform("SV_Content").sizeDelta.x *
                                    GetRectTransform("SV_Content").localScale.x -
                                    Screen.width) /
                                  (float) 2,
            (GetRectTransform("SV_Content").sizeDelta.x *
             GetRectTransform("SV_Content").localScale.x -
             Screen.width) / (float) 2);
        v.y = Mathf.Clamp(vec2.y, -(GetRectTransform("SV_Content").sizeDelta.y *
                                    GetRectTransform("SV_Content").localScale.y -
                                    GetRectTransform("S_View").GetComponent<RectTransform>().sizeDelta.y) /
                                  (float) 2,
            (GetRectTransform("SV_Content").sizeDelta.y *
             GetRectTransform("SV_Content").localScale.y -
             GetRectTransform("S_View").GetComponent<RectTransform>().sizeDelta.y) / (float) 2);

        return v;
    }

    /// <summary>
    /// Eases the content toward the object's position, scaled by the zoom, each frame until it is
    /// in view or _Time has passed, then opens the mask and restores elastic movement after 1.
    /// </summary>
    IEnumerator Update_SensorShowHide(GameObject obj)
    {
        if (obj == null) yield return null;

        var timer = 0f;

        while (Iosn_SensorShowHideState(obj) && timer < _Time)
        {
            timer += Time.deltaTime;

            try
            {
                GetGameObject("SV_Content").GetComponent<RectTransform>().anchoredPosition = Climp(
                    Vector2.Lerp(GetRectTransform("SV_Content").anchoredPosition,
                        -obj.GetComponent<RectTransform>().anchoredPosition *
                        GetRectTransform("SV_Content").localScale,
                        timer / _Time));
            }
            catch (Exception e)
            {
            }

            yield return null;
        }

        yield return null;
        OpenTipsMask(GetItemByIndex("TipsIcon", 1).RectTransform);

        Timer.DelayCallBack(1, objs => { GetScrollRect("S_View").movementType = ScrollRect.MovementType.Elastic; });
    }

    #endregion

    #region data

    /// <summary>
    /// A record that is already full comes from an earlier completion, so it is cleared and the
    /// replay starts fresh.
    /// </summary>
    void SaveTab(string item)
    {
        if (RecordManager.GetData($"UserLevelProgress{_levelNum}").Count ==
            PathData.AllJsonLevelData().data[_levelNum].data.Count)
            ClearLevelData();

        RecordManager.SaveRecord($"UserLevelProgress{_levelNum}", item, true);
    }

    void ClearLevelData()
    {
        RecordManager.CleanRecord($"UserLevelProgress{_levelNum}");
    }

    /// <summary>
    /// Snapshots the progress into levelData, then clears it if the level was complete.
    /// </summary>
    void NeedClearLevelData()
    {
        levelData = RecordTable.Serialize(RecordManager.GetData($"UserLevelProgress{_levelNum}"));

        if (RecordManager.GetData($"UserLevelProgress{_levelNum}").Count ==
            PathData.AllJsonLevelData().data[_levelNum].data.Count)
            RecordManager.CleanRecord($"UserLevelProgress{_levelNum}");
    }

    /// <summary>
    /// Restores the snapshot only when the current progress is empty.
    /// </summary>
    void TryOutLevel()
    {
        if (RecordManager.GetData($"UserLevelProgress{_levelNum}").Count == 0)
            RecordManager.SaveData($"UserLevelProgress{_levelNum}", RecordTable.Analysis(levelData));
    }

    /// <summary>
    /// A full record counts as nothing found, so a completed level replays with every item.
    /// </summary>
    bool IsHaveItem(string item)
    {
        if (RecordManager.GetData($"UserLevelProgress{_levelNum}").Count ==
            PathData.AllJsonLevelData().data[_levelNum].data.Count)
            return false;
        return RecordManager.GetBoolRecord($"UserLevelProgress{_levelNum}", item);
    }

    #endregion

    #region 引导动画

    /// <summary>
    /// Guide zoom demo: from ScreenRate to 1 over 1, back to ScreenRate over 1, then advances the
    /// guide.
    /// </summary>
    void ScoleAni(params object[] os)
    {
        AnimSystem.CustomMethodToFloat(
            i => { GetGameObject("SV_Content").GetComponent<RectTransform>().localScale = Vector3.one * i; },
            Data.ScreenRate(), 1,
            1,
            0, InterpType.Default, false, RepeatType.Once, -1,
            delegate
            {
                AnimSystem.CustomMethodToFloat(i =>
                    {
                        GetGameObject("SV_Content").GetComponent<RectTransform>().localScale =
                            Vector3.one * i;
                    },
                    1, Data.ScreenRate(), 1,
                    0, InterpType.Default, false, RepeatType.Once, -1,
                    delegate { GuideSyetem.Instance.Next(); });
            });
    }

    /// <summary>
    /// Guide pan demo: movement is unrestricted so the content can leave its bounds, it goes up 100
    /// and back, then elastic movement, the guide step and raycasts are restored.
    /// </summary>
    void MoveAni(params object[] os)
    {
        GetGameObject("S_View").GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Unrestricted;
        AnimSystem.CustomMethodToFloat(
            i =>
            {
                GetGameObject("SV_Content").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, i);
            },
            0,
            100,
            1,
            0, InterpType.Default, false, RepeatType.Once, -1,
            delegate
            {
                AnimSystem.CustomMethodToFloat(
                    i => { GetGameObject("SV_Content").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, i); },
                    100,
                    0,
                    1,
                    0, InterpType.Default, false, RepeatType.Once, -1,
                    delegate
                    {
                        GetGameObject("S_View").GetComponent<ScrollRect>().movementType =
                            ScrollRect.MovementType.Elastic;
                        GuideSyetem.Instance.Next();
                        m_uiRoot.GetComponent<CanvasGroup>().blocksRaycasts = true;
                    });
            });
    }

    /// <summary>
    /// Zooms the content (root's parent) from 1 to ScreenRate over 0.5, then runs callBack.
    /// </summary>
    void OpenLevelAni(AnimCallBack callBack)
    {
        AnimSystem.CustomMethodToFloat(
            i => { root.transform.parent.GetComponent<RectTransform>().localScale = Vector3.one * i; },
            1,
            Data.ScreenRate(),
            0.5f,
            0, InterpType.Default, false, RepeatType.Once, -1, callBack);
    }

    #endregion
}
