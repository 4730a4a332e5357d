// Stand-in for the Addressables and ResourceManagement packages: assets load from files under
// Assets/ on a later frame. A key that is not a path, and a label, are resolved by Assets/catalog.json
// ({"keys": {key: path}, "labels": {label: [path or "prefix*", ...]}}).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public class AsyncOperationHandle : AsyncOperation
    {
        readonly Func<AsyncOperationHandle, bool> step;
        public AsyncOperationStatus Status { get; internal set; }
        public float PercentComplete { get; internal set; }

        internal AsyncOperationHandle(Func<AsyncOperationHandle, bool> step) { this.step = step; }
        protected internal override bool Advance()
        {
            if (!step(this)) return false;
            PercentComplete = 1;
            if (Status == AsyncOperationStatus.None) Status = AsyncOperationStatus.Succeeded;
            return isDone = true;
        }
    }

    public class AsyncOperationHandle<TObject> : AsyncOperationHandle
    {
        Action<AsyncOperationHandle<TObject>> typedCompleted;
        public TObject Result { get; internal set; }
        public event Action<AsyncOperationHandle<TObject>> Completed { add { if (isDone) value(this); else typedCompleted += value; } remove { typedCompleted -= value; } }

        internal AsyncOperationHandle(Func<AsyncOperationHandle, bool> step) : base(step) { }
        protected internal override void Finish() => typedCompleted?.Invoke(this);
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        IEnumerable<object> Keys { get; }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static JObject catalog;
        static JObject Catalog => catalog ??= JObject.Parse(File.ReadAllText(AssetFiles.PathOf("Assets/catalog.json")));

        static string PathOf(object key) => AssetFiles.PathOf((string)Catalog["keys"]?[key.ToString()] ?? key.ToString());

        /// <summary>Loads the file of the key on the next frame; Failed when it is missing.</summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            AsyncOperationHandle<TObject> handle = null;
            handle = new AsyncOperationHandle<TObject>(h =>
            {
                var asset = AssetFiles.LoadAsset(typeof(TObject), PathOf(key));
                if (asset is TObject t) handle.Result = t;
                else { h.Status = AsyncOperationStatus.Failed; Debug.LogError("No asset " + key); }
                return true;
            });
            return handle;
        }

        /// <summary>
        /// Always gives an empty list, unlike Addressables, which lists the catalogs whose remote
        /// version has changed.
        /// </summary>
        public static AsyncOperationHandle<List<string>> CheckForCatalogUpdates(bool autoReleaseHandle = true)
        {
            AsyncOperationHandle<List<string>> handle = null;
            return handle = new AsyncOperationHandle<List<string>>(h => { handle.Result = new List<string>(); return true; });
        }

        /// <summary>
        /// Loads nothing and gives no locators, unlike Addressables, which loads the updated
        /// catalogs and returns their locators.
        /// </summary>
        public static AsyncOperationHandle<List<IResourceLocator>> UpdateCatalogs(IEnumerable<string> catalogs, bool autoReleaseHandle = true)
        {
            AsyncOperationHandle<List<IResourceLocator>> handle = null;
            return handle = new AsyncOperationHandle<List<IResourceLocator>>(h => { handle.Result = new List<IResourceLocator>(); return true; });
        }

        /// <summary>Reads one file of the label a frame, so PercentComplete rises as they arrive.</summary>
        public static AsyncOperationHandle DownloadDependenciesAsync(object label, bool autoReleaseHandle = false)
        {
            // This stub only checks that each file exists, unlike Addressables, which downloads
            // and caches the remote bundles behind the label.
            var files = new List<string>();
            foreach (var entry in (JArray)Catalog["labels"]?[label.ToString()] ?? new JArray())
            {
                var key = (string)entry;
                if (!key.EndsWith("*")) { files.Add(PathOf(key)); continue; }
                var prefix = AssetFiles.PathOf(key.TrimEnd('*'));
                files.AddRange(Directory.GetFiles(Path.GetDirectoryName(prefix)).Where(f => f.StartsWith(prefix)).OrderBy(f => f));
            }
            int done = 0;
            return new AsyncOperationHandle(h =>
            {
                if (done < files.Count && !File.Exists(files[done++])) h.Status = AsyncOperationStatus.Failed;
                h.PercentComplete = files.Count == 0 ? 1 : (float)done / files.Count;
                return done >= files.Count;
            });
        }

        /// <summary>
        /// Does nothing here, unlike Addressables, which drops the handle's reference so the asset
        /// can be unloaded.
        /// </summary>
        public static void Release(AsyncOperationHandle handle) { }
    }
}
