/*
 * Startup loading screen. On open it checks for Addressables catalog updates and applies them. It
 * then starts the "Local" dependency download, reads local data and starts two background
 * downloads. A progress bar follows the "Local" download but waits at 50% for Data.I.DataLoading.
 * The window closes itself when the shown progress reaches 100.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class LoadingWindow : UIWindowBase
{
    public override void OnOpen()
    {
        StartCoroutine(UpdateCatalog());
        OnRefresh();

    }

    public override void OnRefresh()
    {
        // The Chinese or English loading image is chosen by PlayStutes.isChinese.
        SetImageSprite(GetImage("LanguageTxt"), PlayStutes.isChinese? "loading-cn": "loading-en");
    }

    IEnumerator UpdateCatalog()
    {
        // The handle is not auto-released because Result is read afterwards; it is released after
        // the updates.
        var handler = Addressables.CheckForCatalogUpdates(false);
        yield return handler;
        var catalogs = handler.Result;
        Debug.Log(string.Format("need update catalog:{0}", catalogs.Count));
        foreach (var catalog in catalogs)
        {
            Debug.Log(catalog);
        }

        if (catalogs.Count > 0)
        {
            // Also not auto-released, so the locators can be logged before Release.
            var updateHandle = Addressables.UpdateCatalogs(catalogs, false);
            yield return updateHandle;

            foreach (var locator in updateHandle.Result)
            {
                foreach (var key in locator.Keys)
                {
                    Debug.Log(string.Format("update {0}", key));
                }
            }
            Addressables.Release(updateHandle);
        }
        Addressables.Release( handler);
        // Downloads start only after the catalogs are updated, so they resolve against the new
        // catalog.
        DownData();
    }
    void DownData()
    {
        var handle = Addressables.DownloadDependenciesAsync("Local");
        PathData.LocalReadData();
        //后台更新
        Addressables.DownloadDependenciesAsync("NetUpdata", true);
        Addressables.DownloadDependenciesAsync("NetUpdata2", true);
        StartCoroutine(StartLoading(handle));
    }
    /// <summary>
    /// The shown progress climbs one point per frame toward the real percentage. Above 50 the first
    /// phase waits for DataLoading 100. Once the download passes 90%, the second phase climbs to
    /// 100 and waits at 50 only until DataLoading reaches 60.
    /// </summary>
    IEnumerator StartLoading(AsyncOperationHandle isOperation)
    {
        int displayProgress = 0;
        int toProgress = 0;
        while (isOperation.PercentComplete < 0.9f)
        {
            toProgress = (int)(isOperation.PercentComplete * 100);
            while (displayProgress < toProgress)
            {
                if (displayProgress != 50 || Data.I.DataLoading >= 100)
                    ++displayProgress;
                SetLoadingPercentage(displayProgress);

                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }

        {
            toProgress = 100;
            while (displayProgress < toProgress)
            {
                if (displayProgress != 50 || Data.I.DataLoading >= 60)
                    ++displayProgress;
                SetLoadingPercentage(displayProgress);
                yield return new WaitForEndOfFrame();
            }
        }
    }    
    /// <summary>
    /// The image alpha rises from 0 at 0% to 1 at 50%, then falls back to 0 at 100%; 25 and 75 both
    /// give 0.5. Reaching 100 is what closes the window.
    /// </summary>
    void SetLoadingPercentage(int value)
    {
        GetSlider("Slider").value = value / 100f;
        SetImageAlpha("LanguageTxt", value > 50 ? Mathf.Clamp01((100 - value) / 50.0f): Mathf.Clamp01((value) / 50.0f));

        if (value == 100)
        {
            Debug.Log("加载催更");
            CloseThisWindow();
        }

    }

}
