/*
 * Holds the level asset paths and loads the level list from two Addressables JSON text assets into
 * static Lis_PSDData fields. LocalReadData starts the local load. When it succeeds, pSDData
 * becomes that list, the local-load event fires, ReadData starts the remote load, and
 * GameStatus2.GoGame runs. When the remote asset arrives, its entries are appended to pSDData, the
 * net-load event fires, and GameWindow is flagged for update. Both read methods return a field
 * that stays null until its load completes, so callers must wait for the events rather than rely
 * on the first return value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


/// 关卡路径
/// 
public class PathData
{ 
    public const string LevelPath1 = "Assets/Res_S/Level/";   // K
    public const string LevelPath = "Assets/PSBSprite/";   // K
    public const string psdclass1= ".psb";
    public const string psdclass = ".png";
    /// <summary>
    /// Combined level list returned by AllJsonLevelData. It is null until the local load succeeds.
    /// </summary>
    static Lis_PSDData pSDData;
    public static string JsonData = "PSBData";
    public static Lis_PSDData jsonLevelData;




    //读取全部关卡数据
    public static Lis_PSDData AllJsonLevelData()
    {
        return pSDData;
    }
    public static string GetpathStr(string levelName,string item)
    {
        // Example: GetpathStr("L3", "bg") gives "Assets/PSBSprite/L3_bg.png".
        return LevelPath + levelName + "_" + item + psdclass;
    }


    public static Lis_PSDData ReadData()
    {
        if (jsonLevelData != null)
        {
            return jsonLevelData;
        }
        // Until the load completes, each call starts another load and subscribes another
        // completion handler.
        var loading = Addressables.LoadAssetAsync<TextAsset>(JsonData);
        loading.Completed += SpriteLoaded;
        return jsonLevelData;
    }
    private static void SpriteLoaded(AsyncOperationHandle<TextAsset> asset)
    {
        switch (asset.Status)
        {
            case AsyncOperationStatus.Succeeded:
                jsonLevelData = JsonUtility.FromJson<Lis_PSDData>(asset.Result.text);
                if (pSDData == null)
                {
                    pSDData = new Lis_PSDData();
                }
                // After the local load, pSDData and localJsonLevelData are the same object, so
                // this append also grows the local list.
                pSDData.data.AddRange(jsonLevelData.data);

                GlobalEvent.DispatchEvent(E_DataLoad.E_NetDataLoadSucceded);
                Debug.Log("网络资源加载完成,网络获取关卡数：" + jsonLevelData.data.Count);
                // Sets the flag on the GameWindow instance that UIManager.GetUI returns.
                UIManager.GetUI<GameWindow>().isNeedUpdata = true;
                break;
            case AsyncOperationStatus.Failed:
                Debug.LogError("Sprite load failed.");
                break;
        }
    }



    public const string LocalLevelPath = "Assets/Res_S/Level/";   // K
    public const string LocalJsonData = "LocalPSBData";
    public static Lis_PSDData localJsonLevelData;
    public static Lis_PSDData LocalReadData()
    {
        Debug.Log("加载本地资源");
        if (localJsonLevelData != null)
        {
            return localJsonLevelData;
        }
        var loading = Addressables.LoadAssetAsync<TextAsset>(LocalJsonData);
        loading.Completed += SynLocalDataRead;
        return localJsonLevelData;
    }
    private static void SynLocalDataRead(AsyncOperationHandle<TextAsset> asset)
    {
        switch (asset.Status)
        {
            case AsyncOperationStatus.Succeeded:
                localJsonLevelData = JsonUtility.FromJson<Lis_PSDData>(asset.Result.text);
                if (pSDData == null)
                { 
                    pSDData = new Lis_PSDData();
                }
                // The local list object itself becomes pSDData, replacing the instance created
                // just above.
                pSDData = localJsonLevelData;
                GlobalEvent.DispatchEvent(E_DataLoad.E_LocalDataLoadSucceded);
                Debug.Log("本地配置表加载成功");

                // The remote load starts only after the local list is in place, and GoGame runs
                // without waiting for it.
                ReadData();
                GameStatus2.GoGame();
                break;
            case AsyncOperationStatus.Failed:
                Debug.Log("JsonData load failed");
                break;
            default:
                break;
        }
    }

}
