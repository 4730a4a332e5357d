/*
 * Red-packet reward popup that shows one of three panels: a countdown to the next big packet, a
 * closed packet, or an opened packet that credits coins. OnOpenState sets the countdown text,
 * picks the panel and delays the close buttons. Opening a packet adds its reward to RedGlod and
 * keeps it in _AddCoin. CloseThisWindow then runs the stored callback or opens the success window,
 * and passes _AddCoin on before resetting it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RedPagWindow : UIWindowBase
{
    #region 变量
    /// <summary>
    /// Packet cycle length: when RedpagNum is a multiple of it, the big-packet text shows;
    /// otherwise the text counts the packets still to go.
    /// </summary>
    private int _bignum = 30;
    /// <summary>
    /// Reward of the current opening, shown in OpenTxtRedPag and consumed by CloseThisWindow.
    /// </summary>
    public float _AddCoin;
    #endregion
    #region 方法重写
    public override void OnInit()
    {
        base.OnInit();
        GetButton("CloseBtn").onClick.AddListener(GetRedBtnOnClick);
        GetButton("Close_CloseBtn").onClick.AddListener(CloseRedPag);
        GetButton("OpenRedPagBtn").onClick.AddListener(OpenRedPag);
        GetButton("GetRedBtn").onClick.AddListener(GetRedBtnOnClick);

        GetButton("CloseNextBtn").onClick.AddListener(CloseNewRedPag);
        GetButton("GetNextLevelBtn").onClick.AddListener(NewPalyerRedPag);

        GetTextProMesh("NextTxt_Open").fontSize = LanguageManager.CurrentLanguage == SystemLanguage.Chinese ? 60 : 38;
        GetTextProMesh("NextTxt_Close").fontSize = LanguageManager.CurrentLanguage == SystemLanguage.Chinese ? 60 : 48;
        GetImage("Top").sprite = ResourceManager.Load<Sprite>(LanguageManager.CurrentLanguage == SystemLanguage.Chinese ? "window-new-cn" : "window-new-en");
    }
    //open开关 Index个数  isactive与下一关提示
    private CallBack _callBack;
    public void OnOpenState(int index, bool isactive = true, CallBack callBack = null)
    {
        // A null callback keeps any callback stored by an earlier call instead of clearing it.
        if (callBack != null)
        { _callBack = callBack; }
        _isActive = isactive;

        TextMeshProUGUI openTxt = GetTextProMesh("NextTxt_Open");
        TextMeshProUGUI closeTxt = GetTextProMesh("NextTxt_Close");
        // Both texts get the same string: RedpagNum 47 gives 47 % 30 = 17, so "@" becomes 13,
        // while RedpagNum 60 shows the big-packet text.
        string txt2 = (MonoSingleton<Data>.Instance.RedpagNum % _bignum == 0) ?
            (LanguageManager.GetContentByKey("AD/BigRedPag")) :
            (LanguageManager.GetContentByKey("AD/NetBigRedPag").Replace("@", (_bignum - (MonoSingleton<Data>.Instance.RedpagNum % _bignum)).ToString()));
        string txt1 = txt2;
        closeTxt.text = txt2;
        openTxt.text = txt1;
        // With a zero balance the countdown panel is forced, whatever index was passed.
        if(MonoSingleton<Data>.Instance.RedGlod==0)
        { StateUI(0); }
        else { StateUI(index); }

        // Both close buttons stay hidden for 3 seconds, then the timer callbacks show them and
        // fade them in.
        GetGameObject("CloseNextBtn").SetActive(false);
        Timer.DelayCallBack(3f, OpenNextCloseBtn);
        GetGameObject("Close_CloseBtn").SetActive(false);
        Timer.DelayCallBack(3f, OpenCloseBtn);
        OnRefresh();
    }
    void OpenNextCloseBtn(params object[] objs)
    {
        GetGameObject("CloseNextBtn").SetActive(true);
        AnimSystem.UguiAlpha(GetGameObject("CloseNextBtn"), 0, 1, 0.0f, 0);
        AnimSystem.UguiAlpha(GetGameObject("CloseNextBtn"), 0, 1, 0.5f, 0);
    }
    void OpenCloseBtn(params object[] objs)
    {
        GetGameObject("Close_CloseBtn").SetActive(true);
        AnimSystem.UguiAlpha(GetGameObject("Close_CloseBtn"), 0, 1, 0.0f, 0);
        AnimSystem.UguiAlpha(GetGameObject("Close_CloseBtn"), 0, 1, 0.5f, 0);
    }

    public override void OnRefresh()
    {
        GetTextProMesh("allCoin").text = MonoSingleton<Data>.Instance.RedGlod.ToString("f2") + "<size=60>" + LanguageManager.GetContentByKey("AD/unit");
        GetTextProMesh("OpenTxtRedPag").text = LanguageManager.GetContentByKey("AD/LevelGet") + _AddCoin + LanguageManager.GetContentByKey("AD/unit");
    }
    #endregion
    #region 点击
    private void GetRedBtnOnClick()
    {
        CloseThisWindow();
    }
    private void CloseRedPag()
    {
        // The interstitial ad is skipped when the evaluate window is due; that window opens only
        // after this one has closed, and the flag is then cleared so it shows once.
        if(!MonoSingleton<Data>.Instance.isshowEvaluateWindow)
        {
            DKAdUtils.InterstitialShow();
        }
        CloseThisWindow(); 
        if(MonoSingleton<Data>.Instance.isshowEvaluateWindow)
        {
            UIManager.OpenUIWindow<EvaluateWindow>();
            MonoSingleton<Data>.Instance.isshowEvaluateWindow = false;
        }
    }
    private void OpenRedPag() { PlayAvdio(() => { StateUI(2); }); }
    private void CloseNextRedPag() { StateUI(1); }
    #endregion
    #region 功能
    //new红包提示 关闭红包提示 关闭新用户提示
    private void StateUI(int state)
    {
        // Each of the states 0, 1 and 2 activates exactly one panel; any other value hides all
        // three.
        GetGameObject("NextRedPag").SetActive(state == 0);
        GetGameObject("CloseRedPag").SetActive(state == 1);
        GetGameObject("OpenRedPag").SetActive(state == 2);
        if (state == 1)
        {
            // Offline players get the default avatar; otherwise a coroutine downloads the avatar
            // into the image.
            if (PlayStutes.isOffLine)
            {
                GetImage("userhand2").sprite = ResourceManager.Load<Sprite>("user-default");
            }
            else
            {
                StartCoroutine(MonoSingleton<NetTool>.Instance.GetImage(MonoSingleton<NetSys>.Instance.userInfo.avatarurl, GetImage("userhand2")));
            }
        }
        if (state == 2)
        {
            if (PlayStutes.isOffLine)
            {
                GetImage("userhand").sprite = ResourceManager.Load<Sprite>("user-default");
            }
            else
            {
                StartCoroutine(MonoSingleton<NetTool>.Instance.GetImage(MonoSingleton<NetSys>.Instance.userInfo.avatarurl, GetImage("userhand")));
            }
            // The reward is GetRedInt for the current packet count divided by 100, so 150 becomes
            // 1.5 coins, and it is added to the balance at once.
            _AddCoin = DataSys.GetRedInt(MonoSingleton<Data>.Instance.RedpagNum) / 100f;
            MonoSingleton<Data>.Instance.RedGlod += _AddCoin;
        }
        OnRefresh();
    }
    #region 开关 新用户 关闭提示 弹得红包 进度条 下一关 红包桩数提示 (结算/不结算) 满则清空
    /// <summary>
    /// The new-player reward is a fixed 8.88, credited inside the callback handed to PlayAvdio,
    /// after which the window closes.
    /// </summary>
    private void NewPalyerRedPag() { PlayAvdio(() => { MonoSingleton<Data>.Instance.RedGlod += 8.88f; _AddCoin = 8.88f; CloseNewRedPag(); }); }
    private void CloseNewRedPag() { CloseThisWindow(); }
    private bool _isActive;
    public override void CloseThisWindow()
    {
        base.CloseThisWindow();
        if (_callBack != null)
        {
            // With _isActive the caller's callback runs; otherwise the success window opens one
            // second later. Either way the callback is dropped, so it fires once.
            if (_isActive)
            { _callBack(); }
            else
            {
                Timer.DelayCallBack(1, (object[] objs) =>
                {UIManager.OpenUIWindow<SucceedWindow>();
                });
            }
            _callBack = null;
        }
        // A nonzero amount spawns a Red2 item, and is cleared so that a later close without a
        // reward spawns none.
        MonoSingleton<Data>.Instance.RedPagIconAdd = _AddCoin;
        if (_AddCoin != 0)
            CreateItem("Red2", UIManager.UILayerManager.UICameraList[0].m_root.gameObject, true); 
        _AddCoin = 0;
    }
    #endregion
    #endregion
}
