using System;
using UnityEngine;

/// <summary>
/// Plays a rewarded video through the SDK and calls back once it has ended.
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
    /// Loads the next rewarded video through the SDK.
    /// </summary>
    public void InitReceiveAD(int width)
    {
        DKVideoAds.Load();
    }
}
