// Stand-in for UnityEngine.Networking over real HTTP (HttpClient), and for SceneManagement.
// The setting GAME_HOST_MAP ("host=127.0.0.1:port,...", by default levels.example to the game
// server stand-in's 127.0.0.1:8765) sends a host the game names to this machine over plain HTTP.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }

    public class DownloadHandler
    {
        internal byte[] data = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// The readable flag is ignored; in Unity it sets whether the downloaded texture's pixels
        /// stay readable from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture => Texture2D.FromPng(data, "download");
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { this.request = request; }
        /// <summary>Waits for the reply on the frame after the send.</summary>
        protected internal override bool Advance()
        {
            request.Complete();
            return isDone = true;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        public string url;
        public string method = "GET";
        public DownloadHandler downloadHandler = new DownloadHandler();
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public bool isNetworkError { get; private set; }
        HttpContent body;
        Task<HttpResponseMessage> sending;
        HttpResponseMessage reply;

        public UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url);
        public static UnityWebRequest Post(string url, WWWForm form) =>
            new UnityWebRequest(url) { method = "POST", body = new FormUrlEncodedContent(form.fields) };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var message = new HttpRequestMessage(new HttpMethod(method), MapHost(url)) { Content = body };
            sending = client.SendAsync(message);
            return new UnityWebRequestAsyncOperation(this);
        }

        internal void Complete()
        {
            try
            {
                reply = sending.GetAwaiter().GetResult();
                responseCode = (long)reply.StatusCode;
                downloadHandler.data = reply.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (isHttpError) error = "HTTP/1.1 " + responseCode;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.GetBaseException().Message;
            }
        }

        /// <summary>Frees the request body and the reply.</summary>
        public void Dispose()
        {
            body?.Dispose();
            reply?.Dispose();
        }

        static string MapHost(string address)
        {
            var map = Environment.GetEnvironmentVariable("GAME_HOST_MAP");
            if (string.IsNullOrEmpty(map)) map = "levels.example=127.0.0.1:8765";
            var uri = new Uri(address);
            foreach (var pair in map.Split(',').Select(p => p.Split('=')))
                if (pair.Length == 2 && pair[0].Trim() == uri.Host)
                    return "http://" + pair[1].Trim() + uri.PathAndQuery;
            return address;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>There is one scene, and the host does not reload it.</summary>
    public static class SceneManager
    {
        /// <summary>
        /// Only logs the index, where Unity would unload the open scene and load the one at that
        /// build index.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Debug.Log("LoadScene " + sceneBuildIndex);
    }
}
