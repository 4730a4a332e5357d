/*
 * Shows one level card whose look depends on where it sits against the player's unlock progress.
 * TransInfo receives a 1-based index, loads the level background through PicDataManager and
 * enables the State object for that position. Position -1 is a special card driven by ChangeState
 * and the RefreshGameWDViewCard event. OpenLoading and EndLoading bracket the asynchronous image
 * load, and Update re-checks timers about every half second, so a waiting card switches to
 * playable once NextLevelUnlockTime passes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Item_Selection : MonoBehaviour
{
    /// <summary>
    /// Zero-based level index set by TransInfo; -1 marks the special card, and the level list's
    /// Count marks the card past the last level.
    /// </summary>
    private int _Index;

    private UIBase selfUIBase;

    public GameObject State0;

    public GameObject State1;

    public GameObject State2;

    public GameObject State3;

    public GameObject State4;

    public GameObject State5;

    public GameObject State6;

    /// <summary>
    /// Seconds accumulated since the last ChangeTimeView call.
    /// </summary>
    float time = 0;

    /// <summary>
    /// Index is 1-based: TransInfo(3) becomes _Index 2, and with UnlockLevel 5 that card is already
    /// reachable and shows State3 with its progress.
    /// </summary>
    public void TransInfo(int Index)
    {
        OpenLoading();
        Index--;
        _Index = Index;
        this.GetComponent<UIBase>().SetImageAlpha("BG", 1);
        // Only real levels (0 to Count-1) load a background here, with EndLoading as the load
        // callback; the -1 card loads through ChangeState and the past-the-end card ends loading
        // directly.
        if (Index < PathData.AllJsonLevelData().data.Count && Index != -1)
        {
            string path = PathData.GetpathStr(PathData.AllJsonLevelData().data[Index].Name, "bg");
            MonoSingleton<PicDataManager>.Instance.SetIndex(this.GetComponent<UIBase>().GetImage("BG_IMG"), path);
            MonoSingleton<PicDataManager>.Instance.SetImag(path, this.GetComponent<UIBase>().GetImage("BG_IMG"), EndLoading);
        }
       
        // Clearing every state first leaves the branch below alone in deciding what is visible.
        CloseAllState();
        if (Index == -1)
        {
            ChangeState(UIManager.GetUI<GameWindow>().viewCardState);
        }
        else if (Index < MonoSingleton<Data>.Instance.UnlockLevel)
        {
                // Levels below UnlockLevel are already reachable, so they show State3 with
                // progress.
                State3.SetActive(true); 
                ShowProgress();
        }    
        else if (Index == MonoSingleton<Data>.Instance.UnlockLevel && MonoSingleton<Data>.Instance.UnlockLevel < PathData.AllJsonLevelData().data.Count)
        {
          
            // The frontier level becomes playable only after NextLevelUnlockTime; until then
            // State4 is shown, and State3ToState4 keeps re-checking this from Update.
            if (MonoSingleton<Data>.Instance.NextLevelUnlockTime < DateTime.Now)
            {
                State3.SetActive(true);
                ShowProgress();
            }
            else
            {
                State4.SetActive(true);
            }
        }    
        else if (Index != PathData.AllJsonLevelData().data.Count)
        {
            // Levels beyond the frontier are locked; Lock is hidden here and shown again by
            // EndLoading once the background has loaded, because EndLoading checks State5.
            State5.SetActive(true);
            selfUIBase.GetGameObject("Lock").SetActive(false);
        }    
        else
        {
            // The card one past the last level has no level background, so it registers "_"
            // instead of a path and ends loading at once.
            MonoSingleton<PicDataManager>.Instance.SetIndex(this.GetComponent<UIBase>().GetImage("BG_IMG"), "_");
            EndLoading();
            // State6 appears only when every level is unlocked; otherwise the card is left blank
            // with a transparent BG.
            if (MonoSingleton<Data>.Instance.UnlockLevel == PathData.AllJsonLevelData().data.Count)
            {
                State5.SetActive(false);
                State6.SetActive(true);
            }
            else
            {
                this.GetComponent<UIBase>().GetImage("BG_IMG").sprite = null;
                this.GetComponent<UIBase>().SetImageAlpha("BG", 0);
            }
        }
        // Vector2.one times ScreenRate converts to a Vector3 with z 0, so x and y both scale by
        // the rate.
        this.GetComponent<UIBase>().GetRectTransform("BG_IMG").localScale = Vector2.one * Data.ScreenRate();
        // The label shows the 1-based number after the localized text, so the -1 card reads as 0.
        selfUIBase.SetTextMeshProUGUI("TMP_LevelCar0", LanguageManager.GetContentByKey("UIStr/关卡") + (Index + 1));
        selfUIBase.SetTextMeshProUGUI("TMP_LevelCar1", LanguageManager.GetContentByKey("UIStr/关卡") + (Index + 1));
        selfUIBase.SetTextMeshProUGUI("TMP_LevelCar2", LanguageManager.GetContentByKey("UIStr/关卡") + (Index + 1));
    }

    private void OpenLoading()
    {
     
        this.GetComponent<UIBase>().GetImage("BG_IMG").sprite = null;
        selfUIBase.GetGameObject("Loading").SetActive(true);
    }

    private void EndLoading()
    {
        if (State5.activeSelf)
            selfUIBase.GetGameObject("Lock").SetActive(true);
        selfUIBase.GetGameObject("Loading").SetActive(false);
    }

    /// <summary>
    /// Called from Update, it flips the frontier card between State3 and State4 as the unlock time
    /// passes, and does nothing on any other card.
    /// </summary>
    private void State3ToState4()
    {
        if (_Index == MonoSingleton<Data>.Instance.UnlockLevel && MonoSingleton<Data>.Instance.UnlockLevel < PathData.AllJsonLevelData().data.Count)
            if (MonoSingleton<Data>.Instance.NextLevelUnlockTime < DateTime.Now)
            {
                State3.SetActive(true);
                State4.SetActive(false);
                ShowProgress();
            }
            else
            {
                State4.SetActive(true);
                State3.SetActive(false);
            }
    }

    /// <summary>
    /// Integer percentage: 7 saved records for a level of 20 entries gives 700 / 20 = 35, shown as
    /// "35%"; fractions are truncated.
    /// </summary>
    private void ShowProgress()
    {
        RecordTable data = RecordManager.GetData($"UserLevelProgress{_Index}");
        selfUIBase.GetTextProMesh("Progress_TMP").text = data.Count * 100 / PathData.AllJsonLevelData().data[_Index].data.Count + "%";
    }


    void Awake()
    {
        selfUIBase = GetComponent<UIBase>();
        // Only the -1 card reacts to this event; objs[0] must be an int, and
        // LockLevelRedPagOpenWay is given one callback that applies it and one that falls back to
        // state 0.
        GlobalEvent.AddEvent("RefreshGameWDViewCard", (object[] objs) =>
        {          
            if (_Index == -1)
            {
                int x = (int)objs[0];
         
               
                PlayStutes.LockLevelRedPagOpenWay(()=>
                { ChangeState(x); },()=>
                {
                    ChangeState(0);
                });
            }
        });

        selfUIBase.GetButton("Btn_PushMore").onClick.AddListener(() =>
        {
            UIManager.Tips(LanguageManager.GetContentByKey("UIStr/LJCG"));
        });
    }

    private void CloseAllState()
    {
        State0.SetActive(false);
        State1.SetActive(false);
        State2.SetActive(false);
        State3.SetActive(false);
        State4.SetActive(false);
        State5.SetActive(false);
        State6.SetActive(false);
    }

    /// <summary>
    /// With every level unlocked State0 shows whatever x is. Otherwise x's parity chooses: even
    /// shows State2, or State1 with Btn_State1_2 when RandomRefreshLevelUnlock is set; odd shows
    /// State1 with Btn_State1_1 only if that flag and isLockLevelRedPag are both set. A negative
    /// odd x gives -1 and matches neither case.
    /// </summary>
    private void ChangeState(int x)
    {
        if (_Index == -1)
        {
            // The -1 card shows the background of the level at RandomRefreshLevel.
            string path = PathData.GetpathStr(PathData.AllJsonLevelData().data[MonoSingleton<Data>.Instance.RandomRefreshLevel].Name, "bg");
            MonoSingleton<PicDataManager>.Instance.SetIndex(this.GetComponent<UIBase>().GetImage("BG_IMG"), path);
            MonoSingleton<PicDataManager>.Instance.SetImag(path, this.GetComponent<UIBase>().GetImage("BG_IMG"), EndLoading);
        }
        if (MonoSingleton<Data>.Instance.UnlockLevel == PathData.AllJsonLevelData().data.Count)
        {
            State0.SetActive(true);
            State1.SetActive(false);
            State2.SetActive(false);
        }
        else
        {
            switch (x % 2)
            {
                case 0:
                    State1.SetActive(false);
                    State2.SetActive(true);
                    if (MonoSingleton<Data>.Instance.RandomRefreshLevelUnlock)
                    {
                        State2.SetActive(false);
                        State1.SetActive(true);
                        selfUIBase.GetGameObject("Btn_State1_2").SetActive(true);
                        selfUIBase.GetGameObject("Btn_State1_1").SetActive(false);
                     }
                    break;
                case 1:
                    State1.SetActive(true);
                    State2.SetActive(false);
                    if (MonoSingleton<Data>.Instance.RandomRefreshLevelUnlock == true && PlayStutes.isLockLevelRedPag)
                    {
                        selfUIBase.GetGameObject("Btn_State1_1").SetActive(true);
                        selfUIBase.GetGameObject("Btn_State1_2").SetActive(false);
                    }
                    else
                    {
                        selfUIBase.GetGameObject("Btn_State1_1").SetActive(false);
                        selfUIBase.GetGameObject("Btn_State1_2").SetActive(true);
                    }
                    break;
            }
            State0.SetActive(false);
        }
    }
    void Update()
    {
        // Throttles ChangeTimeView to about twice a second; time restarts at 0 and then gains this
        // frame's deltaTime.
        if (time > 0.5f)
        {
            ChangeTimeView();
            time = 0;
        }
        time += Time.deltaTime;
    }
    private void ChangeTimeView()
    {
        State3ToState4();
        // Escaped colons are literal separators in TimeSpan custom formats; without
        // RandomRefreshLevelUnlock the localized QXTY text replaces the clock.
        if (selfUIBase.GetGameObject("Tmp_State1_time").activeSelf)
            selfUIBase.SetTextMeshProUGUI("Tmp_State1_time", MonoSingleton<Data>.Instance.RandomRefreshLevelUnlock ? (MonoSingleton<Data>.Instance.RandomRefreshTime - DateTime.Now).ToString("hh\\:mm\\:ss") : LanguageManager.GetContentByKey("UIStr/QXTY"));
        // The "@" placeholder gets minutes and seconds only, so 1h 05m 03s remaining reads
        // "05:03".
        if (selfUIBase.GetGameObject("TMP_TimeUnlock").activeSelf)
            selfUIBase.SetTextMeshProUGUI("TMP_TimeUnlock", LanguageManager.GetContentByKey("UIStr/还有@解锁").Replace("@", (MonoSingleton<Data>.Instance.NextLevelUnlockTime - DateTime.Now).ToString("mm\\:ss")));
    }
}
