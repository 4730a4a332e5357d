/*
 * InitData subscribes AddBox to the global "Box" event; events raised before that call do not
 * reach it.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// 事件缓存控制
/// </summary>
public class EventCacheControl : MonoSingleton<EventCacheControl>
{
    public void InitData()
    {
        GlobalEvent.AddEvent("Box", AddBox);

    }

    private void AddBox(params object[] objs)
    {

    }

    void CityAddBox(bool isNowCity, int cityip)
    {

    }
}
