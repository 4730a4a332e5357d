/*
 * Wraps the game's server calls in a singleton that persists across scenes. Each public request
 * method builds a WWWForm, usually holding the stored login code, and starts a coroutine that
 * posts it to DKWeChatUtils.GetServerURL for an action name. The reply passes twice through
 * NetSysInfoChange, which turns a JSON error object into its error string. A failed transfer or an
 * empty result shows a network-error tip, and a string found in WarnTxt shows the matching
 * warning. Any other reply reaches the caller, either converted by GetValue or parsed by
 * JsonMapper. Invite data flows from RedInfo into UserDatas, which rebuilds the invite list and
 * totals and then raises the "NetRedInfo" event.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.IO;

public class NetSys : MonoSingleton<NetSys>
{
    /// <summary>
    /// Login code sent with almost every request. Null means the player is offline, which
    /// SavePlayerLevelData checks before sending.
    /// </summary>
    public string code = null;
    public NetUserInfo userInfo;
    public string QRPath;
    public LoadCoinCashInfo coinCashInfo;
    public NetInviteelist invitedata;
    /// <summary>
    /// Maps server error strings to localized warnings. It is filled on first use through the
    /// WarnTxt property.
    /// </summary>
    Dictionary<string, string> warnTxt;
    NetLevelSaveData netLevelSave = null;
    public List<UserData> list_userdata;
    public float allMoney;
    public int inactive;
    public string sspath = null;
    /// <summary>
    /// Set by Share so that RedShare.GetShare runs only on the first call for this instance.
    /// </summary>
    bool isHasShareImg = false;
    /// <summary>
    /// Resets only the login-related fields. invitedata, list_userdata, allMoney and inactive keep
    /// their values; callers such as OutOnline zero allMoney themselves.
    /// </summary>
    public void ClearNetInfo()
    {
        code = null;
        userInfo = null;
        QRPath = null;
        coinCashInfo = null;
    }
    // NetStatus
    public Dictionary<string, string> WarnTxt
    {
        get
        {
            // The dictionary is built once, on first read, so the warning texts stay in the
            // language that was current at that moment.
            if (warnTxt == null)
            {
                warnTxt = new Dictionary<string, string>();
                warnTxt.Add("illegal", LanguageManager.GetContentByKey("AD/Illegal"));
                warnTxt.Add("dberror", LanguageManager.GetContentByKey("AD/Dberror"));
                warnTxt.Add("dataerror", LanguageManager.GetContentByKey("AD/InDataError"));
                warnTxt.Add("code2sessionfail", LanguageManager.GetContentByKey("AD/II"));
                warnTxt.Add("lack", LanguageManager.GetContentByKey("AD/Lack"));
            }
            return warnTxt;
        }
    }

    public void Start()
    {
        // Keeps this object alive across scene loads so running request coroutines and the stored
        // login state survive. CanRefreshGame reloads scene 0, which would otherwise destroy them.
        DontDestroyOnLoad(gameObject);
    }
   /// <summary>
   /// Sends the app version and hands the processed reply string to falseEvent. Warnings and errors
   /// never reach the callback.
   /// </summary>
   public void NetStatus(CallBackNetDel<string> falseEvent)
    {
        WWWForm form = new WWWForm();
        form.AddField("version",DKCommonUtils.GetAppVersion());
        StartCoroutine(NetStatusCashWay("status", form, WarnTxt, falseEvent));
    }


    /// <summary>
    /// Like the non-generic NetCashWay, but it also opens LoadingWindow after a transfer error and
    /// passes the processed string straight to the callback.
    /// </summary>
    IEnumerator NetStatusCashWay(string action, WWWForm formData, Dictionary<string,string> warn, CallBackNetDel<string> AcEvet)
    {

        UnityWebRequest webRequest = UnityWebRequest.Post(DKWeChatUtils.GetServerURL(action), formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            Tips_Net(LanguageManager.GetContentByKey("AD/NetError"));
            UIManager.OpenUIWindow<LoadingWindow>();

        }
        else
        {
            // The first NetSysInfoChange maps an error object to its error string. The second
            // changes the result only if that string is itself a JSON object containing "error".
            // Example: {"error":"lack"} becomes "lack", stays "lack", is found in warn, and the
            // Lack warning is shown.
            string jsons = NetSysInfoChange(NetSysInfoChange(webRequest.downloadHandler.text));
            if (!string.IsNullOrEmpty(jsons))
            {
                if (warn.ContainsKey(jsons))
                    Tips_Net(warn[jsons]);
                else
                    AcEvet(jsons);
            }
            else
                Tips_Net(LanguageManager.GetContentByKey("AD/NetError"));

        }

        webRequest.Dispose();

    }


    //用户登陆
    // 登陆
    public void Login(CallBackNetDel<NetUserInfo> callBack)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code);
        // ImdRead is false, so the reply is parsed by JsonMapper into NetUserInfo before the
        // callback runs.
        StartCoroutine(NetCashWay("info", form, WarnTxt, callBack, false));
        // Computed right away from the same code, without waiting for the server reply.
        QRPath = DKWeChatUtils.GetQRCodeImagePath(code, 128);
    }

    public void SavePlayerLevelData() {
        // Skipped when offline; the saved level is the number of the unlocked level.
        if (code != null) {
            netLevelSave = new NetLevelSaveData(Data.Instance.UnlockLevel + 1);
            // NetLevelSaveData keeps the level as text. With UnlockLevel 4, the data field sent is
            // {"level":"5"}.
            string data = JsonMapper.ToJson(netLevelSave);
            SaveData(data);
        }
    }
 
    //SaveData
    public void SaveData(string datastr)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code);
        form.AddField("data", datastr);
        // There is no callback, and TipsBank is false, so a successful save shows nothing. Only
        // warnings and errors produce a tip.
        StartCoroutine(NetCashWay("setitem", form, WarnTxt,false));
    }


    //ReadData
    public void ReadData(CallBackNetDel<string> callBack)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code);
        // ImdRead is true, so the processed reply string reaches the callback through
        // GetValue<string> without JSON parsing.
        StartCoroutine(NetCashWay("getallitem", form, WarnTxt, callBack,true));
    }


    //GetToTal

    public void GetToTal(CallBackNetDel<ToTal> callBack)
    {
        StartCoroutine(GetPicData(callBack));
    }
    /// <summary>
    /// On an HTTP or network error only the error is logged and the callback does not run.
    /// </summary>
    private IEnumerator GetPicData(CallBackNetDel<ToTal> callBack)
    {
        // Uses a GET to a fixed address instead of the server action URL. The reply skips
        // NetSysInfoChange and the WarnTxt check and is mapped straight into ToTal.
        UnityWebRequest wr = UnityWebRequest.Get("https://levels.example/data/total.json");
        yield return wr.SendWebRequest();
        if (wr.isHttpError || wr.isNetworkError)
        {
            Debug.Log("DownLoadError:" + wr.error);
        }
        else
        {
            ToTal totalData = JsonMapper.ToObject<ToTal>(wr.downloadHandler.text);
            callBack(totalData);

        }
        wr.Dispose();
    }

    //Red

    public void GetNetRedInfo(EventHandle action)
    {
        // Registers the caller's handler for the "NetRedInfo" event, which UserDatas raises once
        // the invite data has been processed or found missing.
        GlobalEvent.AddEvent("NetRedInfo", action, true);
        GetRedInfo();
    }
    void GetRedInfo()
    {
        // Opens the loading overlay. UserDatas closes it on both its null and normal paths.
        GlobalEvent.DispatchEvent(EVT.OpenNetLoading);

        // UserDatas is passed as the callback, so the parsed NetInviteelist arrives there.
        NetSys.Instance.RedInfo(UserDatas);

    }
    public void UserDatas(NetInviteelist invitedata)
    {
        // The totals are reset before the null check, so a null reply leaves an empty list and
        // zero totals while still raising "NetRedInfo".
        list_userdata = new List<UserData>();
        allMoney = 0;
        inactive = 0;

        if (invitedata == null)
        {
            GlobalEvent.DispatchEvent("NetRedInfo");
            GlobalEvent.DispatchEvent(EVT.CloseNetLoading);
            return;
        }
        list_userdata = new List<UserData>();
        // gotlist entries are added flagged true with their parsed amount. waitlist entries
        // follow, flagged false with amount 0.
        for (int i = 0; i < invitedata.gotlist.Length; i++)
        {

            // float.Parse reads the server's decimal point whatever the culture, and throws on a
            // non-numeric hongbao, which would stop before the loading overlay is closed.
            list_userdata.Add(new UserData(invitedata.gotlist[i].nickname, float.Parse(invitedata.gotlist[i].hongbao, System.Globalization.CultureInfo.InvariantCulture), invitedata.gotlist[i].avatarurl, true));

        }
        for (int i = 0; i < invitedata.waitlist.Length; i++)
        {
            list_userdata.Add(new UserData(invitedata.waitlist[i].nickname, 0f, invitedata.waitlist[i].avatarurl, false));
        }
        // Only entries flagged true, which come from gotlist, add to allMoney. Example: gotlist
        // amounts "1.5" and "0.3" plus one waitlist entry give 3 list entries, allMoney 1.8 and
        // inactive 2.
        for (int i = 0; i < list_userdata.Count; i++)
        {
            if (list_userdata[i].inactive == true)
            {
                allMoney += list_userdata[i].money;
            }
        }

        // The overlay is closed before "NetRedInfo" fires, so handlers run with it already hidden.
        GlobalEvent.DispatchEvent(EVT.CloseNetLoading);
        // Holds the count of gotlist entries, not waitlist entries.
        inactive = invitedata.gotlist.Length;
        GlobalEvent.DispatchEvent("NetRedInfo");
    }
    public void RedInfo(CallBackNetDel<NetInviteelist> callBack)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code);
        // The reply is parsed into NetInviteelist. Its gotlist and waitlist arrays are read by
        // UserDatas.
        StartCoroutine(NetCashWay("inviteelist", form, WarnTxt, callBack));
    }

    public void RedCash(string
        zfb, string name, string phone)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code);
        form.AddField("zfb", zfb);
        form.AddField("name", name);
        form.AddField("phone", phone);
        // TipsBank is true, so a reply that is not a warning key shows the fixed success tip.
        // There is no callback.
        StartCoroutine(NetCashWay("hbcash", form, WarnTxt,true));

    }

    public void RedCashStatus(CallBackNetDel<string> callBack)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code);
        // Returns the processed status reply as a raw string through GetValue.
        StartCoroutine(NetCashWay("hbcashstatus", form, WarnTxt, callBack, true));
    }

    //DmdCash
    public void DmdCashInfo(CallBackNetDel<LoadCoinCashInfo> callBack)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code);
        // The reply is parsed by JsonMapper into LoadCoinCashInfo.
        StartCoroutine(NetCashWay("loadcoincashinfo", form, WarnTxt, callBack));
    }
    public void DmdCashCoin(string rmb, string zfb, string name, string phone)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code);
        form.AddField("rmb", rmb);
        form.AddField("zfb", zfb);
        form.AddField("name", name);
        form.AddField("phone", phone);
        // Same flow as RedCash, with the rmb amount added to the form. Success is reported only as
        // a tip.
        StartCoroutine(NetCashWay("cashcoin", form, WarnTxt,true));
    }
    public void DmdCashRecord(CallBackNetDel<LoadCashRecordList> callBack)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code);
        StartCoroutine(NetCashWay("loadcashrecord", form, WarnTxt, callBack));
    }

    //GetText 

    public void GetTxtGetuserAgreement(CallBackNetDel<string> txt)
    {
        WWWForm form = new WWWForm();
        // The form is empty and sends no code, so this works before login. The reply text is
        // passed through unparsed.
        StartCoroutine(NetCashWay("getuseragreement", form, WarnTxt, txt,true));
    }

    public void GetTxtPrivacyPolicy(CallBackNetDel<string> txt)
    {
        WWWForm form = new WWWForm();
        StartCoroutine(NetCashWay("getprivacypolicy", form, WarnTxt, txt, true));
    }

    // NetworkPing

    public void NetworkPing(Action e)
    {
        WWWForm form = new WWWForm();
        // The privacy-policy action is used only as a reachability check. The reply body is
        // ignored, and e runs on any non-error response.
        StartCoroutine(NetworkPing("getprivacypolicy", form, e));
    }

    IEnumerator NetworkPing(string action, WWWForm formData,Action e)
    {

        UnityWebRequest webRequest = UnityWebRequest.Post(DKWeChatUtils.GetServerURL(action), formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            // Uses a different language key from the other requests and opens no window. e does
            // not run on failure.
            Tips_Net(LanguageManager.GetContentByKey("Chinese/NetError"));
        }
        else
            e.Invoke();
        webRequest.Dispose();
    }

    /// <summary>
    /// Every request tip in this class goes through this method to UIManager.Tips.
    /// </summary>
    void Tips_Net(string str)
    {
        UIManager.Tips(str);
    }

    #region Share

    /// <summary>
    /// Coroutine that asks RedShare for the share image on its first run, then yields one frame.
    /// </summary>
    public IEnumerator Share()
    {
        if (!isHasShareImg)
        {
            MonoSingleton<RedShare>.Instance.GetShare();
            isHasShareImg = true;
        }
        yield return null;
    }
    #endregion


    #region ScreenShot
    public void OnClickCapture()
    {
        StartCoroutine(CaptureScreen());
    }
    public IEnumerator CaptureScreen()
    {

        Camera camera = MonoSingleton<RedShare>.Instance._camera;
        // Fixed 1080x1920 render target with no depth buffer. Camera.Render draws the share camera
        // into it immediately.
        RenderTexture rt = new RenderTexture(1080, 1920, 0);
        camera.targetTexture = rt;
        camera.Render();

        string photoName = "lastss.png";

        // Fixed file name, so each capture replaces the previous one. sspath is set before the new
        // file exists.
        sspath = Application.persistentDataPath + "/" + photoName;

        if (File.Exists(sspath))
        {
            File.Delete(sspath);
            Debug.Log(photoName + " deleted first!");
        }
        Debug.Log(sspath);
        // Real-time wait, so the pause is unaffected by Time.timeScale.
        yield return new WaitForSecondsRealtime(0.1f);
        // ReadPixels copies from the active RenderTexture, so rt must be active before the read.
        RenderTexture.active = rt;
        Texture2D png = new Texture2D(1080, 1920, TextureFormat.RGB24, false);
        // An exception here is only logged. The encode and file write below still run on whatever
        // png holds.
        try
        {
            png.ReadPixels(new Rect(0, 0, 1080, 1920), 0, 0);
            png.Apply();
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
        // Points the camera back at the screen and clears the active target before rt is
        // destroyed.
        camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        yield return 0;
        // The file is written only after this extra frame, so readers of sspath must wait for the
        // coroutine to finish.
        byte[] bytes = png.EncodeToPNG();
        File.WriteAllBytes(sspath, bytes);
        Destroy(png);
    }

    #endregion

    /// <summary>
    /// 网络信息要号进行转型发现所有是error的字段都包含字符“error”
    /// </summary>
    /// <param name="text"></param>
    public string NetSysInfoChange(string text)
    {
        // A JSON object reply containing "error" is parsed as an Error object; one without an
        // error field, or any other text, is returned as it is.
        if (text.Contains("error") && text.StartsWith("{"))
        {
            Error errinfo = JsonMapper.ToObject<Error>(text);
            // Example: {"error":"dberror"} returns "dberror", which WarnTxt maps to the Dberror
            // text.
            return errinfo.error ?? text;
        }
        return text;
    }
    /// <summary>
    /// On a transfer error, an empty result or a warning key, only a tip is shown and AcEvet is
    /// never called. Otherwise ImdRead chooses the conversion: true uses GetValue on the string,
    /// false parses JSON into T through CashWay.
    /// </summary>
    IEnumerator NetCashWay<T>(string action, WWWForm formData, Dictionary<string, string> warn, CallBackNetDel<T> AcEvet, bool ImdRead = false)
    {

        UnityWebRequest webRequest = UnityWebRequest.Post(DKWeChatUtils.GetServerURL(action), formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            Tips_Net(LanguageManager.GetContentByKey("AD/NetError"));
            
        }
        else
        {
            string jsons = NetSysInfoChange(NetSysInfoChange(webRequest.downloadHandler.text));
            if (!string.IsNullOrEmpty(jsons))
            {
                if (warn.ContainsKey(jsons))
                    Tips_Net(warn[jsons]);
                else if (ImdRead)
                    AcEvet(GetValue<T>(jsons));
                else
                    CashWay<T>(jsons, AcEvet);
            }
            else
                Tips_Net(LanguageManager.GetContentByKey("AD/NetError"));

        }

        webRequest.Dispose();

    }
    /// <summary>
    /// Fire-and-forget variant with no result callback. TipsBank chooses whether a non-warning
    /// reply shows the fixed success tip.
    /// </summary>
    IEnumerator NetCashWay(string action, WWWForm formData, Dictionary<string, string> warn, bool TipsBank = false)
    {

        UnityWebRequest webRequest = UnityWebRequest.Post(DKWeChatUtils.GetServerURL(action), formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            Tips_Net(LanguageManager.GetContentByKey("AD/NetError"));
        }
        else
        {
            string jsons = NetSysInfoChange(NetSysInfoChange(webRequest.downloadHandler.text));
            if (!string.IsNullOrEmpty(jsons))
            {
                if (warn.ContainsKey(jsons))
                    Tips_Net(warn[jsons]);
                else
                {
                    if (TipsBank)
                        Tips_Net("操作成功");
                }

            }
            else
                Tips_Net(LanguageManager.GetContentByKey("AD/NetError"));
        }
        webRequest.Dispose();
    }



    private void CashWay<T>(string result, CallBackNetDel<T> callBack)
    {

        // The JSON must fit T's public fields. Text that is not valid JSON throws here, inside the
        // coroutine.
        T netResult = JsonMapper.ToObject<T>(result);
        callBack(netResult);

    }

    public static T GetValue<T>(string inValue)
    {
        // For T string this returns the same text. For int, "12" gives 12, while non-numeric text
        // throws FormatException.
        return (T)System.Convert.ChangeType(inValue, typeof(T));

    }
}
/// <summary>
/// One invite row built by UserDatas. inactive is true for gotlist entries, and usesprite is not
/// set by the constructor.
/// </summary>
public class UserData
{
    public string name;
    public float money;
    public string Usersprite;
    public bool inactive;
    public Sprite usesprite;

    public UserData(string name, float money, string Usersprite, bool inactive)
    {
        this.name = name;
        this.money = money;
        this.Usersprite = Usersprite;
        this.inactive = inactive;
    }
}

/// <summary>
/// levels stays 0 when the fetched JSON has no levels field.
/// </summary>
public class ToTal
{
    public int levels = 0;

}
/// <summary>
/// Shape read by NetSysInfoChange. A JSON object without an "error" key leaves error null.
/// </summary>
public class Error
{
    public string error;
}
public class Status
{
    public string status;
}
public class Status1
{
    public string status;
    public string ghbs;

}
public class Status2
{
    public string status;
    public string ihbs;
}
public class Status3
{
    public string status;
    public string ghbs;
    public string ihbs;
}


/// <summary>
/// Every field is a string, so numeric values such as coins arrive as text and need parsing before
/// use.
/// </summary>
[Serializable]
public class NetUserInfo
{
    public string nickname;//用户昵称
    public string avatarurl;//用户头像
    public string hongbao;//用户的红包
    public string coins;//用户的钻道具数量
    public string daycoins;//创建时间
    public string refreshday;//创建次数
    public string coincashratio;//钻石提现比例
}

/// <summary>
/// Parsed from the inviteelist reply. UserDatas reads both arrays by Length.
/// </summary>
public class NetInviteelist
{
    public Gotlist[] gotlist;
    public Waitlist[] waitlist;
}
public class Gotlist
{
    public string nickname;
    public string avatarurl;
    public string hongbao;
}
public class Waitlist
{
    public string nickname;
    public string avatarurl;
}
public class LoadCashRecordList
{
    public List<LoadCashRecord> list;
}
public class LoadCashRecord
{
    public string way;//：1, // 提现方式，1=红包，2=钻石
    public string rmb;//：1, // 人民币数量，使用，作分隔
    public string time;//：“201604181234”, // 提交时间
    public string status;//：1 // 状态，1=已提交，2=处理成功 3=处理失败
    public string log; //log
}

/// <summary>
/// 用户提现信息
/// </summary>
public class LoadCoinCashInfo
{
    public string coincashratio;
    public int[] list;

    public LoadCoinCashInfo(string coincashratio, int[] list)
    {
        this.coincashratio = coincashratio;
        this.list = list;
    }

    /// <summary>
    /// Parameterless constructor that lets JsonMapper.ToObject create the object in DmdCashInfo.
    /// </summary>
    public LoadCoinCashInfo()
    {
    }
}

public class History
{
    public int PyChanel; // 渠道
    public string Time; // 提交时间 
    public int Coin;// 钻石数量 
    public int status; //状态 1，2，3
    public string log;// 处理提示
    public History()
    {

    }
    public History(int PyChanel, string Time, int Coin, int status,string log)
    {
        this.PyChanel = PyChanel;
        this.Time = Time;
        this.Coin = Coin;
        this.status = status;
        this.log = log;
    }
}

public class PicNetData
{
    public int level;
    public data data;
}

public class NetLevelSaveData {
  public  string level;
    /// <summary>
    /// The level is stored as text, so the saved JSON carries it as a string value.
    /// </summary>
    public NetLevelSaveData(int level) {
        this.level = level.ToString();
    }
}
