// Stand-in for the game framework's core: MonoSingleton, the bootstrap component (the scene's
// ApplicationManager) and IApplicationStatus, GlobalEvent, and the record store (RecordManager,
// RecordTable) persisted as JSON files under persistentDataPath/Record.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T instance;

    /// <summary>Made on first use on a GameObject of its own, and made again after a restart.</summary>
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    public static T I => Instance;
}

public abstract class IApplicationStatus
{
    public virtual void OnEnterStatus() { }
    public virtual void OnExitStatus() { }
    public virtual void OnUpdate() { }
}

/// <summary>The scene's bootstrap: sets the framework up and enters the first status.</summary>
public class ApplicationManager : MonoBehaviour
{
    public string m_Status = "GameStatus2";
    private IApplicationStatus status;

    private void Awake()
    {
        GlobalEvent.Clear();
        Timer.m_timers.Clear();
        UIManager.Init();
        AudioPlayManager.Init();
        var type = GetType().Assembly.GetTypes().First(t => t.Name == m_Status);
        status = (IApplicationStatus)Activator.CreateInstance(type);
        status.OnEnterStatus();
    }

    private void Update()
    {
        status?.OnUpdate();
    }
}

public delegate void EventHandle(params object[] args);
public delegate void CallBack();

/// <summary>Events keyed by a string or an enum value; a handler added as once is removed when it
/// first fires.</summary>
public static class GlobalEvent
{
    private static readonly Dictionary<object, List<(EventHandle handle, bool once)>> events = new Dictionary<object, List<(EventHandle, bool)>>();

    internal static void Clear() => events.Clear();

    public static void AddEvent(string key, EventHandle handle, bool isUseOnce = false) => Add(key, handle, isUseOnce);
    public static void AddEvent(Enum key, EventHandle handle, bool isUseOnce = false) => Add(key, handle, isUseOnce);
    public static void RemoveEvent(string key) => events.Remove(key);
    public static void RemoveEvent(string key, EventHandle handle) => Remove(key, handle);
    public static void RemoveEvent(Enum key, EventHandle handle) => Remove(key, handle);
    public static void DispatchEvent(string key, params object[] args) => Dispatch(key, args);
    public static void DispatchEvent(Enum key, params object[] args) => Dispatch(key, args);

    private static void Add(object key, EventHandle handle, bool once)
    {
        if (!events.TryGetValue(key, out var list)) events[key] = list = new List<(EventHandle, bool)>();
        list.Add((handle, once));
    }

    private static void Remove(object key, EventHandle handle)
    {
        if (events.TryGetValue(key, out var list)) list.RemoveAll(e => e.handle == handle);
    }

    private static void Dispatch(object key, object[] args)
    {
        if (!events.TryGetValue(key, out var list)) return;
        foreach (var e in list.ToList())
        {
            if (e.once) list.Remove(e);
            e.handle(args);
        }
    }
}

/// <summary>One record table: keys and their values as text.</summary>
public class RecordTable : Dictionary<string, string>
{
    public static string Serialize(RecordTable table) => JsonMapper.ToJson(table);

    public static RecordTable Analysis(string data)
    {
        var table = new RecordTable();
        if (string.IsNullOrEmpty(data)) return table;
        foreach (var pair in JsonMapper.ToObject<Dictionary<string, string>>(data)) table[pair.Key] = pair.Value;
        return table;
    }
}

/// <summary>Record tables kept as files under persistentDataPath/Record, read and written on each call.</summary>
public static class RecordManager
{
    private static string PathOf(string table)
    {
        var dir = Path.Combine(Application.persistentDataPath, "Record");
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, table + ".json");
    }

    public static RecordTable GetData(string table) =>
        File.Exists(PathOf(table)) ? RecordTable.Analysis(File.ReadAllText(PathOf(table))) : new RecordTable();

    public static void SaveData(string table, RecordTable data) => File.WriteAllText(PathOf(table), RecordTable.Serialize(data));

    public static void CleanRecord(string table) => File.Delete(PathOf(table));

    private static void Save(string table, string key, string value)
    {
        var data = GetData(table);
        data[key] = value;
        SaveData(table, data);
    }

    public static void SaveRecord(string table, string key, string value) => Save(table, key, value);
    public static void SaveRecord(string table, string key, int value) => Save(table, key, value.ToString());
    public static void SaveRecord(string table, string key, float value) => Save(table, key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
    public static void SaveRecord(string table, string key, bool value) => Save(table, key, value.ToString());

    public static string GetStringRecord(string table, string key, string defaultValue = "") =>
        GetData(table).TryGetValue(key, out var v) ? v : defaultValue;
    public static int GetIntRecord(string table, string key, int defaultValue = 0) =>
        int.TryParse(GetStringRecord(table, key, null), out var v) ? v : defaultValue;
    public static float GetFloatRecord(string table, string key, float defaultValue = 0) =>
        float.TryParse(GetStringRecord(table, key, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
    public static bool GetBoolRecord(string table, string key, bool defaultValue = false) =>
        bool.TryParse(GetStringRecord(table, key, null), out var v) ? v : defaultValue;
}
