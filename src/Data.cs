/*
 * Keeps player progress, lucky-pool, red-packet and unlock-timer values through RecordManager, all
 * under the one "userdata" record, and exposes each as a property. Some getters read the record on
 * every access. Others cache in a field and reload only while that field is still zero or default,
 * so a stored zero or default date is fetched again on each access. Setters write through at once,
 * and several of them also stamp SaveTime with the current time. The RedGlod setter chains into
 * RedpagNum and raises refreshCoin, and the static ratio helpers scale against a 1080x2340
 * reference layout.
 */
using System;
using UnityEngine;
using LitJson;

/// <summary>
/// 数据
/// </summary> 
public class Data : MonoSingleton<Data>
{
    #region 用户数据数据
    /// <summary>
    /// Record name shared by every key below; values saved under another name are not seen by these
    /// properties.
    /// </summary>
    public const string m_userdataName = "userdata";

    private const string m_luckyrollname = "luckyRoll"; //幸运池子
    private const string m_LuckyrollRefreshName = "LuckyDay"; //幸运刷新时间
    private const string m_Progressname = "progress"; //关卡进度
    private const string m_redpagNumname = "redpagNum"; //红包个数
    private const string m_Redpaglevelname = "redpaglevel"; //红包级别
    private const string m_RedGlod = "RedGlod"; //红包金额
    private const string m_SaveTime = "saveTime"; //保存时间

    private const string m_figureId = "figureId"; //userId 保存

    private const string m_Push = "pushSet"; //消息推送

    private const string m_UnlockLevel = "unlocklevel";

    private const string m_NextLevelUnlockTime = "nextLevelUnlockTime"; //下一关解锁时间
    private const string m_RandomRefreshTime = "randomRefreshTime";
    private const string m_RandomRefreshUnlock = "randomRefreshunlock"; //已解锁随机关卡
    private const string m_RandomRefreshLevel = "randomRefreshLevel";

    private int unlocklevel;
    private DateTime randomRefreshTime;
    private bool randomRefreshLevelUnlock;
    private int randomRefreshLevel;
    public string MaskIconName;
    private DateTime nextLevelUnlockTime;
    /// <summary>
    /// 数据加载完成
    /// </summary>
    public int DataLoading;

    /// <summary>
    /// 上次去过的关卡
    /// </summary>
    public int LastLevelPlay = -1;

    /// <summary>
    /// Reads the record on every get, so the field only mirrors the last read or write; 0 when
    /// nothing is saved.
    /// </summary>
    public int UnlockLevel
    {
        get
        {
            unlocklevel = RecordManager.GetIntRecord(m_userdataName, m_UnlockLevel, 0);
            return unlocklevel;
        }
        set
        {
            unlocklevel = value;
            RecordManager.SaveRecord(m_userdataName, m_UnlockLevel, unlocklevel);
        }
    }

    //随机关卡时间
    public DateTime RandomRefreshTime
    {
        get
        {
            // A default DateTime works as "not loaded yet". The saved value is written and parsed back
            // with DateTime.Parse in the current culture.
            if (randomRefreshTime == default(DateTime))
            {
                randomRefreshTime =
                    DateTime.Parse(RecordManager.GetStringRecord(m_userdataName, m_RandomRefreshTime,
                        default(DateTime).ToString()));
            }

            return randomRefreshTime;
        }
        set
        {
            randomRefreshTime = value;
            RecordManager.SaveRecord(m_userdataName, m_RandomRefreshTime, randomRefreshTime.ToString());
        }
    }

    //随机关卡已解锁
    public bool RandomRefreshLevelUnlock
    {
        // Read from the record on every access, false by default; nothing resets it to false in
        // this class.
        get
        {
            randomRefreshLevelUnlock = RecordManager.GetBoolRecord(m_userdataName, m_RandomRefreshUnlock, false);
            return randomRefreshLevelUnlock;
        }
        set
        {
            randomRefreshLevelUnlock = value;
            RecordManager.SaveRecord(m_userdataName, m_RandomRefreshUnlock, randomRefreshLevelUnlock);
        }
    }

    public int RandomRefreshLevel
    {
        get
        {
            randomRefreshLevel = RecordManager.GetIntRecord(m_userdataName, m_RandomRefreshLevel,0);
            // 0 means "not chosen yet": the first read picks one of the last few levels and saves
            // it, so later reads return the same level until the setter changes it.
            if (randomRefreshLevel == 0)
            {
                // Integer Random.Range excludes the upper bound, so with 100 levels this yields
                // 96, 97 or 98.
                randomRefreshLevel = UnityEngine.Random.Range(PathData.AllJsonLevelData().data.Count - 4, PathData.AllJsonLevelData().data.Count - 1);
                RecordManager.SaveRecord(m_userdataName, m_RandomRefreshLevel, randomRefreshLevel);
            }
            
            return randomRefreshLevel;
        }
        set
        {
            randomRefreshLevel = value;
            RecordManager.SaveRecord(m_userdataName, m_RandomRefreshLevel, randomRefreshLevel);
        }
    }
    public DateTime NextLevelUnlockTime
    {
        get
        {
            // When nothing is saved the fallback parses back to default, so the record is read
            // again on each access until a time is set.
            if (nextLevelUnlockTime == default(DateTime))
            {
                nextLevelUnlockTime =
                    DateTime.Parse(RecordManager.GetStringRecord(m_userdataName, m_NextLevelUnlockTime,
                        default(DateTime).ToString()));
            }

            return nextLevelUnlockTime;
        }
        set
        {
            nextLevelUnlockTime = value;
            RecordManager.SaveRecord(m_userdataName, m_NextLevelUnlockTime, nextLevelUnlockTime.ToString());
        }
    }

    /// <summary>
    /// 幸运池子
    /// </summary>
    private int luckyRoll;

    /// <summary>
    /// 幸运池子
    /// </summary>
    public int LuckyRoll
    {
        get
        {
            // On first load the pool is read and, if LuckyDay falls on another calendar date than
            // now, refilled to 50 and LuckyDay moved to today; the daily reset only runs while the
            // cached value is zero.
            if (luckyRoll == 0)
            {
                luckyRoll = RecordManager.GetIntRecord(m_userdataName, m_luckyrollname);
                // IsOneDay compares year, month and day only, so 23:59 and 00:01 of the next day
                // count as different days.
                if (!IsOneDay(LuckyDay, DateTime.Now))
                {
                    // Goes through the setter, which also saves the record and stamps SaveTime.
                    LuckyRoll = 50;
                    LuckyDay = DateTime.Now;
                }
            }

            return luckyRoll;
        }
        set
        {
            luckyRoll = value;
            RecordManager.SaveRecord(m_userdataName, m_luckyrollname, luckyRoll);
            SaveTime = DateTime.Now;
        }
    }

    private bool push;

    /// <summary>
    /// 消息推送
    /// </summary>
    public bool Push
    {
        get
        {
            // Defaults to true when nothing has been saved.
            push = RecordManager.GetBoolRecord(m_userdataName, m_Push, true);
            return push;
        }
        set
        {
            push = value;
            RecordManager.SaveRecord(m_userdataName, m_Push, push);
            // Copies the new value into LocalNotificationContorl.isonpush as well as the record.
            LocalNotificationContorl.isonpush = push;
        }
    }

    /// <summary>
    /// 关卡进度
    /// </summary>
    public int progress;

    /// <summary>
    /// 关卡进度
    /// </summary>
    public int Progress
    {
        get
        {
            // Cached after the first nonzero read; every set also stamps SaveTime.
            if (progress == 0)
            {
                progress = RecordManager.GetIntRecord(m_userdataName, m_Progressname);
            }

            return progress;
        }
        set
        {
            progress = value;
            RecordManager.SaveRecord(m_userdataName, m_Progressname, progress);
            SaveTime = DateTime.Now;
        }
    }

    private static string _path;

    public static string _Path
    {
        get
        {
            // Built once from persistentDataPath and reused for the rest of the run.
            if (_path == null)
            {
                _path = Application.persistentDataPath + "/playerData.json";
            }

            return _path;
        }
    }

    /// <summary>
    /// 红包刷新产生加的钱
    /// </summary>
    public float RedPagIconAdd;
    private int _redpagNum;

    /// <summary>
    /// 哪次红包
    /// </summary>
    public int RedpagNum
    {
        get
        {
            if (_redpagNum == 0)
            {
                // Defaults to 1 when nothing is saved; every set stamps SaveTime.
                _redpagNum = RecordManager.GetIntRecord(m_userdataName, m_redpagNumname, 1);
            }

            return _redpagNum;
        }
        set
        {
            _redpagNum = value;
            RecordManager.SaveRecord(m_userdataName, m_redpagNumname, _redpagNum);
            SaveTime = DateTime.Now;
        }
    }

    private int redpaglevel;

    /// <summary>
    /// 红包级别
    /// </summary>
    public int Redpaglevel
    {
        get
        {
            if (redpaglevel == 0)
            {
                // Defaults to 1 when nothing is saved; this level selects the RedGlod cap and
                // DataSys's near-cap check.
                redpaglevel = RecordManager.GetIntRecord(m_userdataName, m_Redpaglevelname, 1);
            }

            return redpaglevel;
        }
        set
        {
            redpaglevel = value;
            RecordManager.SaveRecord(m_userdataName, m_Redpaglevelname, redpaglevel);
            SaveTime = DateTime.Now;
        }
    }

    public bool isshowEvaluateWindow;

    private float glod;

    /// <summary>
    /// 红包金额
    /// </summary>
    public float RedGlod
    {
        get
        {
            if (glod == 0)
            {
                glod = RecordManager.GetFloatRecord(m_userdataName, m_RedGlod);
            }

            // The cap changes only the returned value; glod and the saved record keep the full
            // amount. Level 1 caps at 99.99, 2 at 199.99, 3 at 499.99, 4 or above at 999.99, e.g.
            // level 2 with 250 stored reads as 199.99.
            if (MonoSingleton<Data>.Instance.Redpaglevel == 1 && glod >= 99.99f)
            {
                return 99.99f;
            }

            if (MonoSingleton<Data>.Instance.Redpaglevel == 2 && glod >= 199.99f)
            {
                return 199.99f;
            }

            if (MonoSingleton<Data>.Instance.Redpaglevel == 3 && glod >= 499.99f)
            {
                return 499.99f;
            }

            if (MonoSingleton<Data>.Instance.Redpaglevel >= 4 && glod >= 999.99f)
            {
                return 999.99f;
            }

            return glod;
        }
        set
        {
            // Set whenever an assignment moves the cached amount from below 20 to above 20, e.g.
            // 19.5 to 21; it is not cleared here.
            if (glod < 20f && value > 20)
            {
                isshowEvaluateWindow = true;
            }

            glod = value;
            // Each set counts one more red packet: the RedpagNum setter saves that counter and
            // stamps SaveTime, then refreshCoin listeners run before the amount itself is saved.
            RedpagNum++;
            GlobalEvent.DispatchEvent(EVT.refreshCoin);

            RecordManager.SaveRecord(m_userdataName, m_RedGlod, glod);
        }
    }

    private DateTime saveTime;

    public DateTime SaveTime
    {
        get
        {
            if (saveTime == default(DateTime))
            {
                saveTime = DateTime.Parse(RecordManager.GetStringRecord(m_userdataName, m_SaveTime, default(DateTime).ToString()));
                // LastTime is assigned only here, on the first load; if SaveTime is set before it
                // is ever read, LastTime stays default.
                LastTime = saveTime;
            }

            return saveTime;
        }
        set
        {
            saveTime = value;
            RecordManager.SaveRecord(m_userdataName, m_SaveTime, saveTime.ToString());
        }
    }

    private DateTime luckyDay;

    /// <summary>
    /// 幸运时间
    /// </summary>
    public DateTime LuckyDay
    {
        get
        {
            if (luckyDay == default(DateTime))
            {
                luckyDay = DateTime.Parse(RecordManager.GetStringRecord(m_userdataName, m_LuckyrollRefreshName, default(DateTime).ToString()));
            }

            return luckyDay;
        }
        set
        {
            luckyDay = value;
            RecordManager.SaveRecord(m_userdataName, m_LuckyrollRefreshName, luckyDay.ToString());
        }
    }

    public DateTime LastTime;
    private int figureId;

    /// <summary> 用户Id </summary>
    public int FigureId
    {
        get
        {
            if (figureId == 0)
            {
                // With no saved id, a random one in 10000..99998 is generated and saved at once,
                // so it stays fixed; DataSys seeds its red-packet sequence from it.
                figureId = RecordManager.GetIntRecord(m_userdataName, m_figureId, UnityEngine.Random.Range(10000, 99999));
                RecordManager.SaveRecord(m_userdataName, m_figureId, figureId);
                SaveTime = DateTime.Now;
            }

            return figureId;
        }
    }

    #endregion

    /// <summary> 
    /// 比较时间查询是否需要重新读取数据  
    /// </summary>
    public bool NetDataIsRecently(DateTime _netTime, DateTime _localTime)
    {
        // True only when the local time is strictly earlier; equal times count as up to date.
        if (_localTime >= _netTime)
        {
            return false;
        }

        return true;
    }

    /// <summary> 判断是否是同一天 </summary>
    private bool IsOneDay(DateTime t1, DateTime t2)
    {
        return t1.Year == t2.Year && t1.Month == t2.Month && t1.Day == t2.Day;
    }

    /// <summary>
    /// 屏幕宽和高比例系数
    /// </summary>
    /// <returns></returns>
    public static float ScreenRate()
    {
        float rate = 0f;
        Vector2 screenRate1 = UIManager.CanvasRealTomatchWidthOrHeight();//计算屏幕比例
        // Width ratio wins whenever width differs from 1080, else the height ratio if height
        // differs from 2340; when both match, the Max is 1. Example: width 1170 gives about 1.083,
        // halved to about 0.54.
        if (1080 != screenRate1.x)
        {
            rate = screenRate1.x / 1080f;
        }
        else if (2340f != screenRate1.y)
        {
            rate = screenRate1.y / 2340f;
        }
        else
        {
            rate = Mathf.Max(screenRate1.x / 1080f, screenRate1.y / 2340f);
        }

        return rate / 2;
    }    
    
    /// <summary>
    /// 屏幕宽和高比例系数
    /// </summary>
    /// <returns></returns>
    public static float ViewRate()
    {
        float rate = 0f;
        Vector2 screenRate1 = UIManager.CanvasRealTomatchWidthOrHeight();//计算屏幕比例
        // Same selection as ScreenRate but not halved, e.g. about 1.083 for a width of 1170.
        if (1080 != screenRate1.x)
        {
            rate = screenRate1.x / 1080f;
        }
        else if (2340f != screenRate1.y)
        {
            rate = screenRate1.y / 2340f;
        }
        else
        {
            rate = Mathf.Max(screenRate1.x / 1080f, screenRate1.y / 2340f);
        }

        return rate;
    }
}
