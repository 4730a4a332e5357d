using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets the phone's culture, an empty persistent data folder and a fresh scene;
/// the game server stand-in runs once for all tests on a free port of 127.0.0.1.</summary>
public abstract class GameTest : IDisposable
{
    protected static readonly GameServer Server = StartServer();
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    static GameServer StartServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var server = new GameServer(port);
        server.Start();
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", "levels.example=127.0.0.1:" + port);
        return server;
    }

    protected GameTest()
    {
        var culture = (CultureInfo)CultureInfo.GetCultureInfo("zh-CN").Clone();
        culture.DateTimeFormat.LongTimePattern = "H:mm:ss";
        CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = culture;
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.BaseUrl);
        Engine.Reset();
        typeof(GlobalEvent).GetMethod("Clear", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
    }

    /// <summary>Starts the game as the scene would, after dropping what a new process would not have.</summary>
    protected static void StartGame()
    {
        Engine.Reset();
        foreach (var name in new[] { "pSDData", "jsonLevelData", "localJsonLevelData" })
            typeof(PathData).GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, null);
        GuideSyetem.Instance = null;
        typeof(DKWeChatListener).GetField("WeChatLoginEvent", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        new GameObject("ApplicationManager").AddComponent<ApplicationManager>();
    }

    /// <summary>Runs frames until the condition holds, for at most that many seconds of game time.</summary>
    protected static bool RunUntil(Func<bool> condition, float seconds = 20)
    {
        for (int i = 0; i < seconds * 30 && !condition(); i++) Engine.Step(1f / 30);
        return condition();
    }

    protected static void Run(float seconds) => RunUntil(() => false, seconds);

    /// <summary>Started, with the level list open and every level loaded.</summary>
    protected static GameWindow StartToLevelList()
    {
        StartGame();
        Assert.True(RunUntil(() => UIManager.GetUI<GameWindow>() != null && UIManager.GetUI<LoadingWindow>() == null
                                   && PathData.AllJsonLevelData()?.data.Count == 7));
        Run(0.5f);
        return UIManager.GetUI<GameWindow>();
    }

    /// <summary>A returning player, who finished the first-time guide.</summary>
    protected static void SkipGuide()
    {
        foreach (var step in new[] { "Control_1", "Control_2", "ChooseItem", "FindItem", "Control_3" })
            RecordManager.SaveRecord("GuideRecord", step, true);
    }

    /// <summary>Presses the card button of the level on the level list and waits for its picture.</summary>
    protected static PlayWindow OpenLevel(int level)
    {
        StartToLevelList().GetGameObject("LevelCard" + (level + 1)).GetComponent<UIBase>().GetButton("Btn_State3").onClick.Invoke();
        Assert.True(RunUntil(() => UIManager.GetUI<PlayWindow>()?.GetGameObject("Scroll_Item_Content").transform.childCount > 0));
        Run(1);
        return UIManager.GetUI<PlayWindow>();
    }

    /// <summary>One finger down and up at the point, then the wait that tells it from a double tap.</summary>
    protected static void Tap(Vector2 point, int taps = 1)
    {
        for (int i = 0; i < taps; i++)
        {
            Input.SetTouches(new Touch { position = point, phase = TouchPhase.Began });
            Engine.Step(1f / 30);
            Input.SetTouches(new Touch { position = point, phase = TouchPhase.Ended });
            Engine.Step(1f / 30);
        }
        Run(0.4f);
    }

    protected static void Tap(GameObject target) => Tap(target.transform.position);

    /// <summary>The sprite names of the items still to find.</summary>
    protected static string[] ItemsToFind(PlayWindow play)
    {
        var content = play.GetGameObject("Scroll_Item_Content").transform;
        var names = new string[content.childCount];
        for (int i = 0; i < names.Length; i++) names[i] = content.GetChild(i).GetComponent<UnityEngine.UI.Image>().sprite.name;
        return names;
    }

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }
}
