/*
 * Sets sprites on UI Images by Addressables key and caches loaded sprites in AllPic. Dic_Index
 * records which key each Image last asked for through SetIndex. A cached or newly loaded sprite is
 * applied, and the callback run, only if it still matches, so an older load cannot overwrite a
 * newer request. SetIndex must run for a target before SetImag, since SetImag reads
 * Dic_Index[target] directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

public class PicDataManager : MonoSingleton<PicDataManager>
{
    public Dictionary<string, Sprite> AllPic;
    public Dictionary<Image, string> Dic_Index;
    public void SetImag(string name, Image target, CallBack callBack = null)
    {
        if (AllPic == null)
            AllPic = new Dictionary<string, Sprite>();
        if (AllPic.ContainsKey(name))
        {
            // If the target has since been assigned another key, nothing happens and the callback
            // is skipped.
            if (Dic_Index[target] == name)
            {
                target.sprite = AllPic[name];
                if (callBack != null)
                {
                    callBack();
                }
            
            }
        }
        else
        {
            var loading = Addressables.LoadAssetAsync<Sprite>(name);
            loading.Completed += (AsyncOperationHandle<Sprite> obj) =>
            {
                switch (obj.Status)
                {
                    case AsyncOperationStatus.Succeeded:
                        // If another load of the same key finished first, the cached sprite is
                        // kept and this handle is released.
                        if (!AllPic.ContainsKey(name))
                        {
                            AllPic.Add(name, obj.Result);
                        }
                        else
                            Addressables.Release(obj);
                        // Adds 20 to the loading counter for every successful load, including
                        // duplicates.
                        Data.Instance.DataLoading += 20;

                        if (Dic_Index[target] == name)
                        {
                            target.sprite = obj.Result;
                            
                            if (callBack != null)
                            {
                                callBack();
                            }
                        }
                        break;
                    case AsyncOperationStatus.Failed:
                        Debug.LogError("Sprite load failed.");
                        Addressables.Release(obj);
                        break;
                }
            };
        }
    }

    /// <summary>
    /// Records the newest key for the target and overwrites any earlier one. SetImag compares
    /// against it.
    /// </summary>
    public void SetIndex(Image target,string name)
    {
        if (Dic_Index == null)
            Dic_Index = new Dictionary<Image, string>();
        if (Dic_Index.ContainsKey(target))
        {
            Dic_Index[target] = name;
        }
        else
        {
            Dic_Index.Add(target,name);
        }
    }
}
