// Stand-in for the game's HTTP server, on 127.0.0.1 only. It answers POST /<action> with the form
// fields NetSys sends, GET /data/total.json (the level count of the level tables under Assets/Data)
// and GET /avatar/<name>.png. Users, saved data and cash requests live in memory, seeded from
// seed.json beside it. Errors carry the keys NetSys knows, in the nested form that it reads:
// {"error":"{\"error\":\"<key>\"}"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class GameServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly JsonObject seed;
    private readonly Dictionary<string, string> savedData = new Dictionary<string, string>();
    /// <summary>Every cash request received: the action and its form fields.</summary>
    public readonly List<Dictionary<string, string>> CashRequests = new List<Dictionary<string, string>>();
    public string BaseUrl { get; }

    public GameServer(int port)
    {
        BaseUrl = $"http://127.0.0.1:{port}";
        seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))).AsObject();
        listener.Prefixes.Add(BaseUrl + "/");
    }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
                try { Handle(context); } catch (Exception e) { Console.WriteLine("server: " + e.Message); context.Response.StatusCode = 500; context.Response.Close(); }
            }
        }) { IsBackground = true }.Start();
    }

    public void Dispose() { if (listener.IsListening) listener.Stop(); listener.Close(); }

    private void Handle(HttpListenerContext context)
    {
        var path = context.Request.Url.AbsolutePath.Trim('/');
        if (context.Request.HttpMethod == "GET" && path == "data/total.json") { Reply(context, "{\"levels\":" + LevelCount() + "}"); return; }
        if (context.Request.HttpMethod == "GET" && path.StartsWith("avatar/"))
        {
            var png = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "avatar.png"));
            context.Response.ContentType = "image/png";
            context.Response.OutputStream.Write(png);
            context.Response.Close();
            return;
        }
        if (context.Request.HttpMethod != "POST") { context.Response.StatusCode = 404; context.Response.Close(); return; }
        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
        var form = body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
            .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
        Console.WriteLine($"server: {path} {string.Join(" ", form.Select(f => f.Key + "=" + f.Value))}");
        var reply = Answer(path, form);
        if (reply == null) { context.Response.StatusCode = 404; context.Response.Close(); return; }
        Reply(context, reply);
    }

    private string Answer(string action, Dictionary<string, string> form)
    {
        form.TryGetValue("code", out var code);
        var user = ((JsonArray)seed["users"]).FirstOrDefault(u => (string)u["code"] == code);
        switch (action)
        {
            case "status": return seed["status"].ToJsonString();
            case "getuseragreement": return (string)seed["useragreement"];
            case "getprivacypolicy": return (string)seed["privacypolicy"];
            case "info":
                if (user == null) return Error("code2sessionfail");
                return new JsonObject
                {
                    ["nickname"] = (string)user["nickname"], ["avatarurl"] = Avatar(user), ["hongbao"] = (string)user["hongbao"],
                    ["coins"] = (string)user["coins"], ["daycoins"] = (string)user["daycoins"], ["refreshday"] = (string)user["refreshday"],
                    ["coincashratio"] = (string)seed["coincashratio"],
                }.ToJsonString();
        }
        if (user == null) return Error("illegal");
        switch (action)
        {
            case "setitem":
                if (!form.TryGetValue("data", out var data) || data == "") return Error("dataerror");
                savedData[code] = data;
                return "{\"result\":\"ok\"}";
            case "getallitem":
                return savedData.TryGetValue(code, out var saved) ? saved : "{}";
            case "inviteelist":
                return new JsonObject
                {
                    ["gotlist"] = new JsonArray(((JsonArray)user["gotlist"]).Select(f => (JsonNode)new JsonObject
                        { ["nickname"] = (string)f["nickname"], ["avatarurl"] = Avatar(f), ["hongbao"] = (string)f["hongbao"] }).ToArray()),
                    ["waitlist"] = new JsonArray(((JsonArray)user["waitlist"]).Select(f => (JsonNode)new JsonObject
                        { ["nickname"] = (string)f["nickname"], ["avatarurl"] = Avatar(f) }).ToArray()),
                }.ToJsonString();
            case "hbcash":
            case "cashcoin":
                if (new[] { "zfb", "name", "phone" }.Any(k => !form.ContainsKey(k) || form[k] == "")) return Error("dataerror");
                if (action == "hbcash" && ((JsonArray)user["gotlist"]).Sum(f => double.Parse((string)f["hongbao"])) < 100) return Error("lack");
                CashRequests.Add(new Dictionary<string, string>(form) { ["action"] = action, ["time"] = DateTime.Now.ToString("yyyyMMddHHmm") });
                return "{\"result\":\"ok\"}";
            case "hbcashstatus":
                return CashRequests.Any(r => r["code"] == code && r["action"] == "hbcash") ? "2" : "no";
            case "loadcoincashinfo":
                return new JsonObject { ["coincashratio"] = (string)seed["coincashratio"], ["list"] = seed["coincashlist"].DeepClone() }.ToJsonString();
            case "loadcashrecord":
                return new JsonObject
                {
                    ["list"] = new JsonArray(CashRequests.Where(r => r["code"] == code).Select(r => (JsonNode)new JsonObject
                    {
                        ["way"] = r["action"] == "hbcash" ? "1" : "2", ["rmb"] = r.TryGetValue("rmb", out var rmb) ? rmb : "100",
                        ["time"] = r["time"], ["status"] = "1", ["log"] = "",
                    }).ToArray()),
                }.ToJsonString();
        }
        return null;
    }

    private string Avatar(JsonNode person) => $"{BaseUrl}/avatar/{(string)person["avatar"]}.png";
    // NetSys passes every reply through NetSysInfoChange twice, so the error field is itself error JSON.
    private static string Error(string key) => "{\"error\":\"{\\\"error\\\":\\\"" + key + "\\\"}\"}";

    private static void Reply(HttpListenerContext context, string text)
    {
        var bytes = Encoding.UTF8.GetBytes(text);
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    /// <summary>The levels of Assets/Data/LocalPSBData.json and PSBData.json.</summary>
    private static int LevelCount()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
        {
            var dir = Path.Combine(d.FullName, "Assets", "Data");
            if (Directory.Exists(dir))
                return new[] { "LocalPSBData.json", "PSBData.json" }.Sum(f => JsonNode.Parse(File.ReadAllText(Path.Combine(dir, f)))["data"].AsArray().Count);
        }
        return 0;
    }

    public static void Main()
    {
        var port = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out var p) ? p : 8765;
        using var server = new GameServer(port);
        server.Start();
        Console.WriteLine("Game server stand-in on " + server.BaseUrl);
        Thread.Sleep(Timeout.Infinite);
    }
}
