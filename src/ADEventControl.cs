using System;
using UnityEngine;

/// <summary>
/// 广告事件控制: plays a rewarded video through the SDK and calls back once it has ended.
/// </summary>
public class ADEventControl : MonoSingleton<ADEventControl>
{
    /// <summary>
    /// True while a video is playing.
    /// </summary>
    public bool ADisShow;

    public void PlayAvdeo(Action callBack)
    {
        ADisShow = true;
        DKVideoAds.Show(() =>
        {
            ADisShow = false;
            callBack();
        });
    }

    /// <summary>
    /// Gets the next video ready for a screen of that width.
    /// </summary>
    public void InitReceiveAD(int width)
    {
        DKVideoAds.Load();
    }
}
