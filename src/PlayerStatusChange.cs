/*
 * Moves the player between offline and logged-in states. LoadStartGame hooks the DKWeChatListener
 * login reply and starts DKWeChatUtils.Login. On success the returned code is stored in NetSys and
 * in PlayerPrefs under "usercode", and NetSys.Login then fetches the user info. TryInOnline skips
 * the platform login when a saved code exists. GetPlayerInfo stores the info, updates PlayStutes
 * and raises "Onlinesuccess", whose handler loads invite data; OutOnline clears the saved code and
 * returns to offline.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class PlayerStatusChange : MonoSingleton<PlayerStatusChange>
{
    DKWeChatListener.WeChatLoginHandler weChatLogin;
    public void OutOnline()
    {
        NetSys.Instance.allMoney = 0;
        PlayerPrefs.DeleteKey("usercode");
        NetSys.Instance.ClearNetInfo();
        // The network fields are cleared before the refresh event, so listeners see the offline
        // state.
        PlayStutes.isOffLine = true;
        PlayStutes.isOnline = false;
        GlobalEvent.DispatchEvent(E_PlayStateInfoRefresh.NetUserInfo);

    }
    public void InOnline()
    {
        LoadStartGame();
    }
    public void InOffLine()
    {
        Debug.Log("连线模式");
        TryInOnline();
        UIManager.OpenUIWindow<GameWindow>();
    }


    //显示更多也必须重新进入
    void CanRefreshGame()
    {
        // Reloads the first scene. NetSys survives the reload through DontDestroyOnLoad.
        SceneManager.LoadScene(0);
    }
    public void TryInOnline()
    {
        if (PlayerPrefs.HasKey("usercode"))//有过登陆信息，直接获取个人数据
        {
            // The stored code is reused without a new platform login.
            NetSys.Instance.code = PlayerPrefs.GetString("usercode");
            GetUserInfo();
        }
    }
    public void LoadStartGame()
    {
        weChatLogin = LoginStartGame;
        // Removed before it is added, so repeated logins run LoginStartGame once per reply.
        DKWeChatListener.WeChatLoginEvent -= weChatLogin;
        DKWeChatListener.WeChatLoginEvent += weChatLogin;
        GlobalEvent.DispatchEvent(EVT.OpenNetLoading);
        DKWeChatUtils.Login();
    }

    void LoginStartGame(bool isOK, string result)
    {
        // The overlay opened in LoadStartGame is closed before the result is checked, on both
        // success and failure.
        GlobalEvent.DispatchEvent(EVT.CloseNetLoading);
        if (isOK)
        {
            NetSys.Instance.code = result;
            PlayerPrefs.SetString("usercode", NetSys.Instance.code);
            GetUserInfo();
        }
        else
        {
            UIManager.Tips(result);
        }
    }
    void GetUserInfo()
    {
        NetSys.Instance.Login(GetPlayerInfo);
        // The handler is added after Login starts its request. The reply can only arrive in a
        // later frame, so it is registered in time.
        GlobalEvent.AddEvent("Onlinesuccess", _CallBack, true);
    }
    void GetPlayerInfo(NetUserInfo netUser)
    {
        NetSys.Instance.userInfo = netUser;
        // isOnline becomes true only when the current language is simplified Chinese, but
        // isOffLine is cleared in every case.
        PlayStutes.isOnline = LanguageManager.CurrentLanguage == SystemLanguage.ChineseSimplified ? true : false;
        PlayStutes.isOffLine = false;
        GlobalEvent.DispatchEvent(E_PlayStateInfoRefresh.NetUserInfo);
        GlobalEvent.DispatchEvent("Onlinesuccess");
        // The handler is removed after it fires, so each login adds it again through GetUserInfo.
        GlobalEvent.RemoveEvent("Onlinesuccess");
    }
    

    void _CallBack(object[] objs)
    {
        // Loads invite data after login. Once UserDatas finishes, the user info refresh event is
        // raised again.
        NetSys.Instance.GetNetRedInfo((_objs) =>
        {
            GlobalEvent.DispatchEvent(E_PlayStateInfoRefresh.NetUserInfo);
        });
    }
}
