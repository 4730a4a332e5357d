// Stand-in for the framework's ResourceManager (loads from Assets/Resources), LanguageManager (one
// language file, Assets/Resources/Language.json, keys "Table/key") and AudioPlayManager (volumes
// and vibration kept in PlayerPrefs; sounds are logged, there is no audio device).
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using UnityEngine;

public static class ResourceManager
{
    public static T Load<T>(string name) where T : Object
    {
        var asset = Resources.Load<T>(name);
        if (asset == null) Debug.LogError("ResourceManager: no resource " + name);
        return asset;
    }
}

public static class LanguageManager
{
    private static Dictionary<string, string> contents;

    public static SystemLanguage CurrentLanguage = SystemLanguage.ChineseSimplified;

    /// <summary>The text of a key such as "AD/unit"; the key itself when the file lacks it.</summary>
    public static string GetContentByKey(string key)
    {
        contents ??= JsonMapper.ToObject<Dictionary<string, string>>(Resources.Load<TextAsset>("Language").text);
        if (contents.TryGetValue(key, out var text)) return text;
        Debug.LogError("LanguageManager: no text for " + key);
        return key;
    }
}

public static class AudioPlayManager
{
    public static float MusicVolume = 1;
    public static float SFXVolume = 1;
    public static bool Vibrate = true;

    internal static void Init()
    {
        MusicVolume = float.Parse(PlayerPrefs.GetString("MusicVolume", "1"), CultureInfo.InvariantCulture);
        SFXVolume = float.Parse(PlayerPrefs.GetString("SFXVolume", "1"), CultureInfo.InvariantCulture);
        Vibrate = PlayerPrefs.GetString("Vibrate", "True") == "True";
    }

    public static void SaveVolume()
    {
        PlayerPrefs.SetString("MusicVolume", MusicVolume.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetString("SFXVolume", SFXVolume.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetString("Vibrate", Vibrate.ToString());
    }

    public static void PlayMusic2D(string musicName, int channel)
    {
        if (MusicVolume > 0) Debug.Log("[music] " + musicName);
    }

    public static void PlaySFX2D(string sfxName)
    {
        if (SFXVolume > 0) Debug.Log("[sound] " + sfxName);
    }

    public static void PlayVibrate()
    {
        if (Vibrate) Debug.Log("[vibrate]");
    }
}
