/// <summary>
/// Keys naming each WD panel, such as GameWD, PauseWD or SucceedWD, that a refresh can target.
/// </summary>
public enum E_WDRefresh { GameWD, PlayWD, HistoryWD, Invite_FWD, Invite_TWD, LuckyWD, NetDataLoadingWD, OutOnlineWD, 
RedPagWD, ShareWD, TipsWD, UpWithdrawTipsWD, Withdraw_EndWD, WithDrawWD, SetWD, PauseWD, StopWD,SucceedWD, NextLevelUnlockWD }
