/*
 * Runs a six-sector lucky wheel that costs one stored roll per spin. OpenDial only starts a spin
 * while no spin is running and rolls remain. The sector is drawn from weights that depend on the
 * current progress. When the rotation finishes, the result adds progress or opens a red-packet
 * window, and AniPlay flies one effect per progress point gained. OnRefresh redraws the roll count
 * and the progress bar after each step.
 */
using System;
using UnityEngine;
public class LuckyWindow : UIWindowBase
{
    private bool _isPause = true;
    //旋转圈数
    private int _cyclesNum = 6;
    //转动时长
    private float _duration = 6f;
    /// <summary>
    /// Count of fly effects still to launch; results add to it and AniPlay drains it to zero.
    /// </summary>
    private int flyNum = 0;
    public override void OnInit()
    {
        base.OnInit();
        GetButton("BackBtn").onClick.AddListener(CloseThisWindow);
        GetButton("BtnOpenLuck").onClick.AddListener(OpenDial);
        GetButton("IpBtn").onClick.AddListener(() => { TipsShow(LanguageManager.GetContentByKey("AD/LuckyTips")); });
        GetButton("TxtBtn").onClick.AddListener(() => { TipsShow(LanguageManager.GetContentByKey("AD/LuckyTips")); });
    }
    public override void OnOpen()
    {
        OnRefresh();
    }
    public override void OnRefresh()
    {
        // The "@" in the localized text is replaced by the remaining roll count; the slider maps
        // progress 0–100 onto 0–1.
        GetTextProMesh("TxtProgress").text = LanguageManager.GetContentByKey("UIStr/LuckyWDStrProgress").Replace("@", Data.Instance.LuckyRoll.ToString());
        GetSlider("Slider").value = Data.Instance.Progress / 100f;
        GetTextProMesh("SliderTxt").text = Data.Instance.Progress + "/100";
    }
    private void OpenDial()
    {
        // _isPause is false while the dial turns, so clicks during a spin do nothing.
        if (_isPause)
        {
            if (Data.Instance.LuckyRoll > 0)
            {
                PlayAvdio(() =>
                {
                    OnButtonClick(true);
                });
                OnRefresh();
                return;
            }
            //旋转次数不足,不能进行旋转！
            TipsShow(LanguageManager.GetContentByKey("UIStr/CJCS"));
        }
    }
    //色子概率方法
    private int GetRandPersonalityType(int[] array, int _total)
    {
        // Picks an index by weight: Random.Range with ints excludes the upper bound, so the draw
        // is 1.._total, and the first index whose running sum reaches it wins. With
        // {0,0,30,10,30,30} and a draw of 35, the sums run 0,0,30,40, so index 3 is returned. Zero
        // weights can never be chosen, and 0 is returned if no running sum reaches the draw.
        int _random = UnityEngine.Random.Range(1, _total + 1);
        int _num = 0;
        for (int i = 0; i < array.Length; i++)
        {
            _num = _num + array[i];
            if (_random <= _num)
            {
                return i;
            }
        }
        return 0;
    }
    /// <summary>
    /// 开始旋转按钮
    /// </summary>
    public void OnButtonClick(bool isAD)
    {
        if (Data.Instance.LuckyRoll != 0)
            Data.Instance.LuckyRoll--;
        //恢复到原始状态
        GetGameObject("Dial").transform.rotation = Quaternion.identity;
        _isPause = false;
        int random = 0;
        var rotNum = GetRandPersonalityType(Progress(Data.Instance.Progress), 100);
        // Each sector is 60 degrees; for sector 3 the spin is 6*360 + 3*60 = 2340 degrees.
        random = _cyclesNum * 360 + rotNum * 60;
        AnimSystem.Rotate(GetGameObject("Dial"), null, new Vector3(0, 0, random), _duration, 0f, true, InterpType.InOutSine, true, RepeatType.Once, -1, (obj) =>
        {
            _isPause = true;
            // Every weight table gives sectors 0 and 1 zero weight, so only cases 2–5 occur;
            // sector 3 opens a red packet instead of adding progress.
            switch (rotNum)
            {
                case 2:
                    Data.Instance.Progress += 1;
                    flyNum++;
                    Blink(GetGameObject("IMG_Trophy4"));
                    break;
                case 3:
                    UIManager.OpenUIWindow<RedPagWindow>().OnOpenState(2, true);
                    Blink(GetGameObject("IMG_Trophy3"));
                    break;
                case 4:
                    Data.Instance.Progress += 2;
                    flyNum += 2;
                    Blink(GetGameObject("IMG_Trophy2"));
                    break;
                case 5:
                    Data.Instance.Progress += 5;
                    flyNum += 5;
                    Blink(GetGameObject("IMG_Trophy1"));
                    break;
            }
            AniPlay();
            OnRefresh();
        });
    }
    private void Blink(GameObject obj)
    {
        AnimSystem.Blink(obj, 0.2f, 0.8f, 0f, false, RepeatType.Once, -1, (objs) => { obj.SetActive(true); });
    }
    private void AniPlay()
    {
        // Schedules one effect per pending count with a random 0–0.5 s delay; flyNum is
        // decremented immediately, so the loop ends without waiting for the effects.
        while (flyNum > 0)
        {
            var time = UnityEngine.Random.Range(0f, 0.5f);
            Timer.DelayCallBack(time, (objs) =>
            {
                var effect = CreateItem("EffectFly", "EffectBron");
                var pos = Vector3.zero;
                // Each effect moves from the centre toward (-390, 375) while doubling from 88x120
                // to 176x240 over 0.5 s, then is destroyed when the resize ends.
                AnimSystem.UguiMove(effect.gameObject, pos, new Vector3(-390, 375, 0), 0.5f);
                AnimSystem.UguiSizeDelta(effect.gameObject, new Vector2(88, 120), new Vector2(176, 240), 0.5f, 0, InterpType.Default, false, RepeatType.Once, -1,
                    (obj) =>
                    {
                        DestroyItem(effect);
                    });
            });
            flyNum--;
        }
    }
    private int[] Progress(int index)
    {
        // Each table sums to 100, matching the total passed to the draw. As progress rises, the
        // weight moves toward sector 3, which gives no progress: at progress 95 the table is
        // {0,0,1,99,0,0}. Progress of 100 or more falls through to the all-sector-3 default.
        switch (index)
        {
            case int n when (n < 6):
                return new int[6] { 0, 0, 30, 10, 30, 30 };
            case int n when (n < 21):
                return new int[6] { 0, 0, 35, 60, 4, 1 };
            case int n when (n < 60):
                return new int[6] { 0, 0, 16, 80, 3, 1 };
            case int n when (n < 90):
                return new int[6] { 0, 0, 2, 97, 1, 0 };
            case int n when (n < 99):
                return new int[6] { 0, 0, 1, 99, 0, 0 };
            case int n when (n <= 99):
                return new int[6] { 0, 0, 0, 100, 0, 0 };
        }
        return new int[6] { 0, 0, 0, 100, 0, 0 };
    }
}
