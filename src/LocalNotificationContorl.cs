using UnityEngine;

/// <summary>
/// Whether the phone's local notifications are on follows Data.Push.
/// </summary>
public static class LocalNotificationContorl
{
    public static bool isonpush;

    public static void Init()
    {
        isonpush = MonoSingleton<Data>.Instance.Push;
        Debug.Log("本地推送: " + (isonpush ? "on" : "off"));
    }
}
