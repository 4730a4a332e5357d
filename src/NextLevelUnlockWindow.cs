/*
 * Shows the countdown until the next level unlocks and opens the play window once the unlock time
 * has passed. On open, the level index comes from the unlock level; it picks that level's
 * background, which loads asynchronously. While the Lock object is active, Update re-runs the
 * countdown check about every half second. Hiding Lock after the unlock time stops that polling.
 */
using System;
using UnityEngine;
public class NextLevelUnlockWindow : UIWindowBase
{
    private int index;
    private float time = 0;
    public override void OnOpen()
    {
        MonoSingleton<ADEventControl>.Instance.InitReceiveAD(1080);
        //关卡索引
        index = Data.Instance.UnlockLevel;
        //加载地图背景
        UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<Sprite>(PathData.GetpathStr(PathData.AllJsonLevelData().data[index].Name, "bg")).Completed += SpriteLoaded;
        AddOnClickListener("Btn_Close", GameStatus2.OpenGameWD, UIEventKey);
        AddOnClickListener("IMG_LevelBG", GameStatus2.OpenPlayWD, UIEventKey);
        AddOnClickListener("Btn_unlock", GameStatus2.ViewAD2ShortenTime, UIEventKey);
        OnRefresh();
        CarChange();
    }

    public override void OnRefresh()
    {
        // Levels are shown one-based, so index 0 displays as level 1.
        SetTextMeshProUGUI("TMP_LevelCar", LanguageManager.GetContentByKey("UIStr/关卡") + (index + 1));
        SetTextMeshProUGUI("TMP_Level", LanguageManager.GetContentByKey("UIStr/关卡") + (index + 1));
    }
    private void Update()
    {
        if (GetGameObject("Lock").activeSelf)
        {
            // Time accumulates between frames and is reset after each check, giving roughly two
            // checks per second.
            if (time > 0.5)
            {
                CarChange();
                time = 0;
            }
            time += Time.deltaTime;
        }
    }
    private void CarChange()
    {
        SetTextMeshProUGUI("TMP_TimeUnlock", LanguageManager.GetContentByKey("UIStr/还有@解锁").Replace("@", (Data.Instance.NextLevelUnlockTime - DateTime.Now).ToString(@"mm\:ss")));
        // Once the unlock time is reached, hiding Lock also ends Update's polling, so the play
        // window is requested once from here.
        if (Data.Instance.NextLevelUnlockTime < DateTime.Now)
        {
            GetGameObject("Lock").SetActive(false);	
            GameStatus2.OpenPlayWD(null);
        }
        else {
            GetGameObject("Lock").SetActive(true);
        }
    }
    private void SpriteLoaded(UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<Sprite> obj)
    {
        // Only success assigns the sprite and failure logs an error; other statuses leave the
        // image unchanged.
        switch (obj.Status)
        {
            case UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded:
                GetComponent<UIBase>().GetImage("IMG_LevelBG").sprite = obj.Result;
                break;
            case UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Failed:
                Debug.LogError("Sprite load failed.");
                break;
        }
    }
    public override void Liuhai() { }

}
