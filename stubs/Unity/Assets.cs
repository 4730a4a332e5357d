// Stand-in for Unity's assets and scene services: TextAsset, Sprite, Texture2D (real PNG reading
// and writing), RenderTexture, Camera (renders nothing), Canvas, CanvasGroup, 2D colliders and the
// point test, RectTransformUtility, JsonUtility and Resources. Views (prefabs) are JSON files under
// Assets/Resources, built into GameObjects by ViewBuilder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot argument is ignored here, unlike Unity, where the sprite keeps it as its
        /// pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { rect = rect, name = texture.name };
    }

    public enum TextureFormat { RGB24, RGBA32 }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        internal byte[] rgb;

        public Texture2D(int width, int height) { this.width = width; this.height = height; rgb = new byte[width * height * 3]; }
        /// <summary>
        /// Format and mipChain are ignored, so every texture holds three bytes a pixel, unlike
        /// Unity, where RGBA32 gives four.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Keeps the size from the PNG header; the pixels are not decoded.</summary>
        public static Texture2D FromPng(byte[] png, string name)
        {
            if (png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G') return null;
            int Read(int at) => png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
            return new Texture2D(Read(16), Read(20)) { name = name };
        }

        /// <summary>There is no renderer, so there is nothing to read: the pixels stay blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--) { raw.WriteByte(0); raw.Write(rgb, y * width * 3, width * 3); }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteInt(header, 0, width); WriteInt(header, 4, height);
            header[8] = 8; header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4]; WriteInt(len, 0, data.Length); s.Write(len);
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var c = new byte[4]; WriteInt(c, 0, (int)~crc); s.Write(c);
        }
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { }
    }

    /// <summary>There is no renderer: Render leaves the target texture as it is.</summary>
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public void Render() { }
        /// <summary>
        /// Gives the world x and y unchanged with z set to 0, unlike Unity, which projects the
        /// point through the camera and puts the depth in z.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) => new Vector3(position.x, position.y, 0);
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts = true;
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> all = new List<Collider2D>();
        public Collider2D() { all.Add(this); }
        public virtual bool OverlapPoint(Vector2 point) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public override bool OverlapPoint(Vector2 point) => RectTransformUtility.Covers(transform, size, point);
    }

    public static class Physics2D
    {
        /// <summary>The collider under the point that was added last, as the one drawn on top.</summary>
        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D.all.RemoveAll(c => c.destroyed);
            return Collider2D.all.LastOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.OverlapPoint(point));
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera is ignored and the box is centred on the object's position whatever its
        /// pivot, unlike Unity, which uses the camera and the rect with its pivot.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) => Covers(rect, rect.sizeDelta, screenPoint);

        /// <summary>Whether a box of that size, scaled with the object and centred on it, holds the point.</summary>
        internal static bool Covers(Transform t, Vector2 size, Vector2 point)
        {
            Vector3 s = t.lossyScale, c = t.position;
            return Math.Abs(point.x - c.x) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(point.y - c.y) <= Math.Abs(size.y * s.y) / 2;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 s = rect.lossyScale, d = (Vector3)screenPoint - rect.position;
            // Always returns true and ignores the camera and any rotation, unlike Unity, which
            // returns false when the point cannot reach the rectangle's plane.
            localPoint = new Vector2(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y);
            return true;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft reads shapes that Unity's JsonUtility rejects, such as a top-level array or a
        /// dictionary, so JSON that works here can fail in Unity.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>Files of the project's Assets folder: the setting GAME_ASSETS_ROOT, else the first
    /// folder holding Assets/ above the program or the working folder.</summary>
    public static class AssetFiles
    {
        static string root;
        public static string Root
        {
            get
            {
                if (root != null) return root;
                root = Environment.GetEnvironmentVariable("GAME_ASSETS_ROOT");
                foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                    for (var d = new DirectoryInfo(start); root == null && d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) root = d.FullName;
                return root ?? throw new DirectoryNotFoundException("No Assets folder found");
            }
        }
        /// <summary>A key such as Assets/PSBSprite/1_bg.png as a full path.</summary>
        public static string PathOf(string key) => Path.Combine(Root, key);

        public static Object LoadAsset(Type type, string path)
        {
            if (!File.Exists(path)) return null;
            string name = Path.GetFileNameWithoutExtension(path);
            if (type == typeof(Sprite))
            {
                var tex = Texture2D.FromPng(File.ReadAllBytes(path), name);
                return tex == null ? null : Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            if (type == typeof(TextAsset)) return new TextAsset { text = File.ReadAllText(path), name = name };
            if (type == typeof(GameObject)) return new GameObject(name) { prefab = new View(File.ReadAllText(path)) };
            return null;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<Type, string> endings = new Dictionary<Type, string>
        {
            { typeof(GameObject), ".json" }, { typeof(Sprite), ".png" }, { typeof(TextAsset), ".json" },
        };

        /// <summary>Assets/Resources/name with the ending of its kind; null when there is none.</summary>
        public static T Load<T>(string name) where T : Object
        {
            var key = typeof(T).Name + ":" + name;
            if (cache.TryGetValue(key, out var hit)) return (T)hit;
            // Only GameObject, Sprite and TextAsset can load here, and any other type gives null,
            // unlike Unity, which loads every asset type.
            if (!endings.TryGetValue(typeof(T), out var end)) return null;
            var asset = AssetFiles.LoadAsset(typeof(T), AssetFiles.PathOf(Path.Combine("Assets", "Resources", name + end)));
            if (asset != null) cache[key] = asset;
            return (T)asset;
        }
    }

    /// <summary>A parsed view file: one entry an object, the first one the root.</summary>
    public class View
    {
        internal readonly List<JObject> nodes;
        public View(string json) { nodes = JArray.Parse(json).Cast<JObject>().ToList(); }
    }

    public static class ViewBuilder
    {
        internal static bool Building;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
            return types[name] = t ?? throw new TypeLoadException("No component type " + name);
        }

        /// <summary>Builds the objects of a view under parent, binds the fields, then wakes them.</summary>
        public static GameObject Build(View view, Transform parent)
        {
            var made = new Dictionary<string, GameObject>();
            var order = new List<GameObject>();
            bool outer = Building;
            Building = true;
            GameObject root = null;
            foreach (var n in view.nodes)
            {
                var go = new GameObject((string)n["name"]);
                root ??= go;
                if (!made.ContainsKey(go.name)) made[go.name] = go;
                order.Add(go);
                var p = (string)n["parent"];
                if (go != root) go.transform.SetParent(p == null ? root.transform : made[p].transform, false);
                if (n["active"] != null && !(bool)n["active"]) go.SetActive(false);
                if (n["size"] is JArray size) go.transform.sizeDelta = new Vector2((float)size[0], (float)size[1]);
                if (n["pos"] is JArray pos) go.transform.anchoredPosition = new Vector2((float)pos[0], (float)pos[1]);
                foreach (var c in n["comp"] ?? new JArray()) go.AddComponent(FindType((string)c));
            }
            for (int i = 0; i < order.Count; i++)
                foreach (var prop in view.nodes[i].Properties().Where(x => x.Name.Contains('.')))
                    Set(order[i], prop.Name, prop.Value, made);
            Building = outer;
            if (parent != null) root.transform.SetParent(parent, false);
            if (!Building) foreach (var go in order) foreach (var c in go.components.ToList()) Engine.Added(c);
            return root;
        }

        /// <summary>"Type.member": value, where a string names an object of the view or another view,
        /// and a list of strings names several objects.</summary>
        static void Set(GameObject go, string path, JToken value, Dictionary<string, GameObject> made)
        {
            var parts = path.Split('.');
            var comp = go.GetComponent(FindType(parts[0]));
            var member = (MemberInfo)comp.GetType().GetField(parts[1]) ?? comp.GetType().GetProperty(parts[1]);
            Type type = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
            object v;
            if (value.Type == JTokenType.Array && type.IsGenericType)
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var item in value) list.Add(Resolve((string)item, type.GetGenericArguments()[0], made));
                v = list;
            }
            else if (type == typeof(Vector2)) v = new Vector2((float)value[0], (float)value[1]);
            else if (value.Type == JTokenType.String && (typeof(Object).IsAssignableFrom(type))) v = Resolve((string)value, type, made);
            else v = value.ToObject(type);
            if (member is FieldInfo fi) fi.SetValue(comp, v); else ((PropertyInfo)member).SetValue(comp, v);
        }

        static object Resolve(string name, Type type, Dictionary<string, GameObject> made)
        {
            var go = made.TryGetValue(name, out var found) ? found : Resources.Load<GameObject>(name);
            if (go == null) throw new KeyNotFoundException("View object " + name);
            return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
        }
    }
}
