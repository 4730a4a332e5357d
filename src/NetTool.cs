/*
 * Loads remote images into UI Image components and caches the resulting sprites by URL for the
 * lifetime of the singleton. Both GetImage overloads are coroutines the caller must start. A
 * cached URL is applied at once; otherwise the texture is downloaded and wrapped in a sprite
 * pivoted at its bottom-left corner. The overload with an event name raises that event after
 * setting the sprite.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class NetTool : MonoSingleton<NetTool>
{
    /// <summary>
    /// Created on first use by either overload. It maps a URL to the sprite made from its download.
    /// </summary>
    private Dictionary<string,Sprite> _netImag;
    public IEnumerator GetImage(string url, Image image)
    {
        if (_netImag == null)
            _netImag = new Dictionary<string, Sprite>();
        if (_netImag.ContainsKey(url))
        {
            image.sprite = _netImag[url];
            yield return null;
        }
        else
        {
            UnityWebRequest wr = new UnityWebRequest(url);
            DownloadHandlerTexture texD = new DownloadHandlerTexture(true);
            wr.downloadHandler = texD;
            yield return wr.SendWebRequest();
            // On a failed download the image keeps its current sprite and nothing is cached, so a
            // later call tries again.
            if (string.IsNullOrEmpty(wr.error))
            {
                Texture2D tex = texD.texture;
                Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
                image.sprite = sprite;
                // Another coroutine for the same URL may have finished first during the download,
                // so the key is checked before adding.
                if (!_netImag.ContainsKey(url))
                    _netImag.Add(url, sprite);
            }
            wr.Dispose();
        }
    }

    public IEnumerator GetImage(string url, Image image, string EvenStr)
    {
        if(_netImag == null)
            _netImag = new Dictionary<string, Sprite>();
        if (_netImag.ContainsKey(url))
        {
            image.sprite = _netImag[url];
            // The event fires synchronously, before this coroutine yields.
            GlobalEvent.DispatchEvent(EvenStr, null);

            yield return null;
        }
        else
        {
            UnityWebRequest wr = new UnityWebRequest(url);
            DownloadHandlerTexture texD = new DownloadHandlerTexture(true);
            wr.downloadHandler = texD;
            yield return wr.SendWebRequest();
            // On failure the event is not raised. This overload sets the sprite without adding it
            // to _netImag.
            if (string.IsNullOrEmpty(wr.error))
            {
                Texture2D tex = texD.texture;
                Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
                image.sprite = sprite;
                GlobalEvent.DispatchEvent(EvenStr, null);
            }
            wr.Dispose();
        }
        
    }

}
