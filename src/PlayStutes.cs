/*
 * Global static flags for the online, language and feature states, with helpers that run an action
 * only when a given combination of flags holds.
 */
using System;

public static class PlayStutes
{
    public static bool isOnline=false;
    /// <summary>
    /// The game starts offline. PlayerStatusChange flips isOnline and isOffLine on login and
    /// logout.
    /// </summary>
    public static bool isOffLine=true;

    public static bool isVersion=false;
    public static bool isChinese=true;
    public static bool isWeChat=false;
    public static bool isLockLevelRedPag=false;
    public static bool isLockInviteRedPag = false;


    public static void OnlinePlay(Action e)
    {
        if (isOnline)
        {
            e();
        }
    }
    public static void OffLine(Action e)
    {
        // All three flags must hold: offline, Chinese and isVersion.
        if (isOffLine && isChinese&&isVersion)
        {
            e();
        }
    }
    public static void ChineseNoVersion(Action e)
    {
        if (isChinese && !isVersion)
        {
            e();
        }
    }
    public static void NoChinese(Action e)
    {
        if (!isChinese)
        {
            e();
        }
    }

    /// <summary>
    /// Runs e when the lock flag is set; otherwise runs f if one was given.
    /// </summary>
    public static void LockLevelRedPagOpenWay(Action e,Action f=null)
    {
        if (isLockLevelRedPag)
        {
            e();
        }
        else
        {
            if (f != null) 
                f();
        }
    
    }
    public static void LockInviteRedPagOpenWay(Action e, Action f = null)
    {
        if (isLockInviteRedPag)
        {
            e();
        }
        else
        {
            if (f != null)
                f();
        }
    }
}
