/*
 * Drives tutorial steps for UI windows. For the current guide data it raises the step's callback
 * event and puts the window's named objects and items into guide mode. It then places an effect,
 * mask and tip, on timers when the icon flag is set. A step without tip text pauses the game
 * through Time.timeScale until ClearGuideBehaveByUI restores it. The next step is allowed only
 * while no UI other than the step's premise window and the guide window is open.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 引导系统
/// </summary>
public class GuideSyetem : FrameWork.GuideSystem.GuideSystemBase
{
    private static GuideSyetem s_instance;

    /// <summary>
    /// Created and initialized on first access; the setter replaces the instance without calling
    /// Init.
    /// </summary>
    public static GuideSyetem Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new GuideSyetem();
                s_instance.Init();
            }

            return s_instance;
        }
        set { s_instance = value; }
    }

    protected override void OnInit()
    {
    }

    #region 引导逻辑实现

    protected override void GuideBehaveByUI(UIWindowBase ui)
    {
        // StringFilter turns placeholder text into null, so only a real event name is dispatched.
        if (StringFilter(GetGuideCallBack(m_currentGuideData)) != null)
        {
            GlobalEvent.DispatchEvent(GetGuideCallBack(m_currentGuideData));
        }

        string[] guideObjectNames = GetGuideObjectNames(m_currentGuideData);
        GameObject guideObject = null;
        // Every listed object enters guide mode, but guideObject keeps only the last one, which
        // later anchors the effect.
        for (int i = 0; i < guideObjectNames.Length; i++)
        {
            ui.SetGuideMode(guideObjectNames[i], GuideModeType.normal);
            guideObject = ui.GetGuideFixGameObject(guideObjectNames[i]);
        }

        string[] carryArr;
        // A pending GuideWindow.ItemName overrides the data's item list with that one name; it is
        // cleared inside the loop, so it applies to this step only.
        if (StringFilter(UIManager.GetUI<GuideWindow>().ItemName) != null)
        {
            carryArr = new[] {UIManager.GetUI<GuideWindow>().ItemName};
        }
        else
        {
            carryArr = GetGuideItemNames(m_currentGuideData);
        }

        for (int i = 0; i < carryArr.Length; i++)
        {
            ui.SetItemGuideMode(carryArr[i], GuideModeType.normal);

            guideObject = ui.GetGuideDynamicCreateItem(carryArr[i]);
            if (StringFilter(UIManager.GetUI<GuideWindow>().ItemName) != null)
            {
                Debug.Log(UIManager.GetUI<GuideWindow>().ItemName);
            }

            UIManager.GetUI<GuideWindow>().ItemName = null;
        }

        // Timed path: the target is set after 0.5s, effect and tips after 1.1s; the argument order
        // here must match the unpacking in the params wrappers below.
        if (GetIconIsSW(m_currentGuideData))
        {
            m_guideWindowBase.SetMaskAlpha(GetMaskAlpha(m_currentGuideData));
            Timer.DelayCallBack(0.5f, SetTarget, guideObject.GetComponent<RectTransform>(), false);
            Timer.DelayCallBack(1.1f, CreateEffect, GetGuideAniObject(m_currentGuideData), ui,
                GetIconTransform(m_currentGuideData), guideObject, GetIconIsSW(m_currentGuideData));
            Timer.DelayCallBack(1.1f, ShowTips, GetTipContent(m_currentGuideData),
                GetTipContentPos(m_currentGuideData));
        }
        else if (guideObject != null)
        {
            // Immediate path with an anchor; a mask alpha of 0.01 leaves it almost transparent.
            CreateEffect(GetGuideAniObject(m_currentGuideData), ui, GetIconTransform(m_currentGuideData), guideObject,
                GetIconIsSW(m_currentGuideData));
            m_guideWindowBase.SetMaskAlpha(0.01f);
            m_guideWindowBase.ShowTips(GetTipContent(m_currentGuideData), GetTipContentPos(m_currentGuideData));
        }
        else
        {
            // No anchor object: the guide window creates the effect itself.
            m_guideWindowBase.CreateEffect(GetGuideAniObject(m_currentGuideData));
            m_guideWindowBase.SetMaskAlpha(0.01f);
            m_guideWindowBase.ShowTips(GetTipContent(m_currentGuideData), GetTipContentPos(m_currentGuideData));
        }

        if (GetTipContent(m_currentGuideData) == null)
        {
            // Without tip text the game is frozen; ClearGuideBehaveByUI sets timeScale back to 1.
            Time.timeScale = 0;
        }
    }

    /// <summary>
    /// 如果这个字段为这些字符串则不执行
    /// </summary>
    private string StringFilter(string content)
    {
        // Case-sensitive matches of these spellings and the empty string count as no value; any
        // other text comes back unchanged, and null stays null.
        if (content == "Null" || content == "null" || content == "NULL" || content == "nu11" || content == "none" ||
            content == "nil" || content == "")
        {
            return null;
        }

        return content;
    }

    private void SetTarget(params object[] objs)
    {
        // Unpacks arguments in the order Timer.DelayCallBack received them; a mismatch throws an
        // InvalidCastException.
        RectTransform guideObject = (RectTransform) objs[0];
        bool isFollow = (bool) objs[1];
        m_guideWindowBase.SetTarget(guideObject, isFollow);
    }

    private void CreateEffect(params object[] objs)
    {
        string effectName = (string) objs[0];
        UIBase ui = (UIBase) objs[1];
        int[] iconTransform = (int[]) objs[2];
        GameObject uiitem = (GameObject) objs[3];
        bool isFollow = (bool) objs[4];
        CreateEffect(effectName, ui, iconTransform, uiitem, isFollow);
    }

    private void ShowTips(params object[] objs)
    {
        string tipcontent = (string) objs[0];
        Vector3 contentPos = (Vector3) objs[1];
        m_guideWindowBase.ShowTips(tipcontent, contentPos);
    }

    protected override void ClearGuideBehaveByUI(UIWindowBase ui)
    {
        ui.ClearGuideModel();
        m_guideWindowBase.ClearEffect();
        m_guideWindowBase.HideAllGuideUI();
        m_guideWindowBase.ClearTips();
        Time.timeScale = 1;
    }

    public void CreateEffect(string effectName, UIBase ui, int[] iconTransform, GameObject uiitem, bool isFollow)
    {
        // No effect is made when both x and y offsets are 0; iconTransform holds x, y, then z
        // rotation in degrees.
        if (iconTransform[0] != 0 || iconTransform[1] != 0)
        {
            GameObject mGo = m_guideWindowBase.CreateEffect(effectName);
            mGo.transform.SetParent(uiitem.transform, false);

            mGo.transform.localPosition = Vector3.zero + new Vector3(iconTransform[0], iconTransform[1], 0);
            mGo.transform.localRotation = Quaternion.Euler(0, 0, iconTransform[2]);
            if (!isFollow)
            {
                // SetParent without a second argument keeps the world position, so the effect
                // stays where it was placed but no longer moves with the item.
                mGo.transform.SetParent(m_guideWindowBase.m_uiRoot.transform);
            }
        }
    }

    private bool JustUI(params string[] uiname)
    {
        foreach (var ui in UIManager.s_UIs)
        {
            // True only if every UI that has an open instance is in uiname.
            if (!uiname.Contains(ui.Key) && GetIsExits(ui.Key))
            {
                return false;
            }
        }

        return true;
    }

    private bool JustMainUI()
    {
        foreach (var ui in UIManager.s_UIs)
        {
            if (ui.Key != "GamePlayWindow" && GetIsExits(ui.Key))
            {
                return false;
            }
        }

        return true;
    }


    private static bool GetIsExits(string UI)
    {
        if (!UIManager.s_UIs.ContainsKey(UI))
        {
            return false;
        }

        // A registered UI counts as open only with at least one instance.
        return UIManager.s_UIs[UI].Count > 0;
    }

    protected override bool GuideNextCondition()
    {
        string premiseUI = GetPremise(m_currentGuideData);
            // The next step waits until nothing but the premise UI and the guide window is open.
            return JustUI(premiseUI , c_guideWindowName);
    }

    //自定义引导下一个条件
    protected override bool GuideCallFilter()
    {
        return true;
    }

    public bool GuideStage(string key)
    {
        // True when the current step's key equals key exactly.
        return m_currentGuideData.m_SingleDataKey == key;
    }

    #endregion
}
