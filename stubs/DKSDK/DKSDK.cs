// Stand-in for the phone SDK: WeChat login and share, video and interstitial ads, the app version
// and the game server's address. The login gives the code of the setting DK_WECHAT_CODE (by default
// "wx-code-1") on a later frame; ads play and finish; a share is logged.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public static class DKWeChatListener
{
    public delegate void WeChatLoginHandler(bool isOK, string result);
    public delegate void WeChatSharedHandler(bool isOK);
    public static event WeChatLoginHandler WeChatLoginEvent;

    internal static void RaiseLogin(bool isOK, string result) => WeChatLoginEvent?.Invoke(isOK, result);
}

public static class DKWeChatUtils
{
    public static bool Available() => true;

    /// <summary>The setting GAME_SERVER_URL, by default http://127.0.0.1:8765, and the action.</summary>
    public static string GetServerURL(string action)
    {
        var baseUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        if (string.IsNullOrEmpty(baseUrl)) baseUrl = "http://127.0.0.1:8765";
        return baseUrl.TrimEnd('/') + "/" + action;
    }

    /// <summary>Writes a blank QR picture of that size and gives its path.</summary>
    public static string GetQRCodeImagePath(string code, int size)
    {
        var path = Path.Combine(Application.persistentDataPath, "qrcode.png");
        File.WriteAllBytes(path, new Texture2D(size, size).EncodeToPNG());
        return path;
    }

    public static void Login() => DKSDKRunner.Run(LoginLater());

    private static IEnumerator LoginLater()
    {
        yield return null;
        var code = Environment.GetEnvironmentVariable("DK_WECHAT_CODE");
        DKWeChatListener.RaiseLogin(true, string.IsNullOrEmpty(code) ? "wx-code-1" : code);
    }

    public static void Share(float posx, float posy, string imagePath, bool toFriend)
    {
        Debug.Log($"[share] {(toFriend ? "friend" : "timeline")} {imagePath}");
    }
}

public static class DKVideoAds
{
    public static void Load() => Debug.Log("[ad] video loaded");

    /// <summary>The video plays for a second of real time, then onClose runs.</summary>
    public static void Show(Action onClose) => DKSDKRunner.Run(Play(onClose));

    private static IEnumerator Play(Action onClose)
    {
        Debug.Log("[ad] video playing");
        yield return new WaitForSecondsRealtime(1f);
        Debug.Log("[ad] video finished");
        onClose();
    }
}

public static class DKAdUtils
{
    public static void InterstitialShow() => Debug.Log("[ad] interstitial shown");
}

public static class DKCommonUtils
{
    public static string GetAppVersion() => "1.0.0";
}

/// <summary>Runs the SDK's delayed work on the frame loop.</summary>
public class DKSDKRunner : MonoSingleton<DKSDKRunner>
{
    internal static void Run(IEnumerator work) => Instance.StartCoroutine(work);
}
