// Stand-in for the framework's guide system: GuideSystemBase walks the steps of the guide data
// (Assets/Resources/GuideData.json) and records each finished step as true in the record table
// "GuideRecord"; GuideWindowBase is the guide's overlay (mask, effects, tips).
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace FrameWork.GuideSystem
{
    /// <summary>One step: its key, the window it runs on, what it points at and what it says.</summary>
    public class SingleData
    {
        public string m_SingleDataKey;
        public string premise;
        public string callBack = "";
        public string[] objects = new string[0];
        public string[] items = new string[0];
        public bool iconSW;
        public double maskAlpha;
        public string effect = "";
        public int[] iconTransform = { 0, 0, 0 };
        public string tip;
        public double[] tipPos = { 0, 0, 0 };
    }

    public abstract class GuideSystemBase
    {
        public const string c_guideWindowName = "GuideWindow";
        public const string c_guideRecordName = "GuideRecord";
        private List<SingleData> m_guideData;
        public SingleData m_currentGuideData;
        public GuideWindowBase m_guideWindowBase;
        public bool IsStart { get; private set; }

        public void Init()
        {
            m_guideData = JsonMapper.ToObject<List<SingleData>>(Resources.Load<TextAsset>("GuideData").text);
            OnInit();
        }

        protected abstract void OnInit();
        protected abstract void GuideBehaveByUI(UIWindowBase ui);
        protected abstract void ClearGuideBehaveByUI(UIWindowBase ui);
        protected abstract bool GuideNextCondition();
        protected abstract bool GuideCallFilter();

        private UIWindowBase PremiseUI => UIManager.s_UIs[m_currentGuideData.premise].Last();

        /// <summary>Plays an unfinished guide from its first step when that step's window is the only
        /// one open; a guide whose steps are all recorded is not shown again.</summary>
        public void Start()
        {
            if (IsStart || m_guideData.All(d => RecordManager.GetBoolRecord(c_guideRecordName, d.m_SingleDataKey))) return;
            m_currentGuideData = m_guideData[0];
            if (!GuideNextCondition()) return;
            IsStart = true;
            m_guideWindowBase = (GuideWindowBase)UIManager.OpenUIWindow(c_guideWindowName);
            GuideBehaveByUI(PremiseUI);
        }

        /// <summary>Records the current step and shows the next one, or ends the guide.</summary>
        public void Next()
        {
            if (!IsStart || !GuideCallFilter()) return;
            ClearGuideBehaveByUI(PremiseUI);
            RecordManager.SaveRecord(c_guideRecordName, m_currentGuideData.m_SingleDataKey, true);
            m_currentGuideData = m_guideData.SkipWhile(d => d != m_currentGuideData).Skip(1).FirstOrDefault();
            if (m_currentGuideData != null && GuideNextCondition())
            {
                GuideBehaveByUI(PremiseUI);
                return;
            }
            IsStart = false;
            UIManager.CloseUIWindow(m_guideWindowBase);
        }

        public string GetPremise(SingleData data) => data.premise;
        public string GetGuideCallBack(SingleData data) => data.callBack;
        public string[] GetGuideObjectNames(SingleData data) => data.objects;
        public string[] GetGuideItemNames(SingleData data) => data.items;
        public bool GetIconIsSW(SingleData data) => data.iconSW;
        public float GetMaskAlpha(SingleData data) => (float)data.maskAlpha;
        public string GetGuideAniObject(SingleData data) => data.effect;
        public int[] GetIconTransform(SingleData data) => data.iconTransform;
        public string GetTipContent(SingleData data) => data.tip;
        public Vector3 GetTipContentPos(SingleData data) => new Vector3((float)data.tipPos[0], (float)data.tipPos[1], (float)data.tipPos[2]);
    }
}

/// <summary>The guide overlay: "Mask" (an Image with GuidanceEventPenetrate), "Tips" with
/// "TipText", and effects made from views under the window.</summary>
public class GuideWindowBase : UIWindowBase
{
    private readonly List<GameObject> effects = new List<GameObject>();

    public void SetMaskAlpha(float alpha)
    {
        GetGameObject("Mask").SetActive(true);
        SetImageAlpha("Mask", alpha);
    }

    /// <summary>Lets taps through the mask inside the target.</summary>
    public void SetTarget(RectTransform target, bool isFollow) => GetGameObject("Mask").GetComponent<GuidanceEventPenetrate>().SetTarget(target);

    public GameObject CreateEffect(string effectName)
    {
        var effect = CreateItem(effectName, m_uiRoot).gameObject;
        effects.Add(effect);
        return effect;
    }

    public void ClearEffect()
    {
        foreach (var e in effects) DestroyItem(e);
        effects.Clear();
    }

    public void ShowTips(string content, Vector3 pos)
    {
        GetGameObject("Tips").SetActive(true);
        GetRectTransform("Tips").anchoredPosition = pos;
        SetTextMeshProUGUI("TipText", content);
    }

    public void ClearTips() => GetGameObject("Tips").SetActive(false);

    public void HideAllGuideUI()
    {
        GetGameObject("Mask").SetActive(false);
        GetGameObject("Mask").GetComponent<GuidanceEventPenetrate>().SetTarget(null);
    }
}
