/// <summary>
/// Two keys naming what play state info may be refreshed: NetUserInfo or GameRedPag.
/// </summary>
public enum E_PlayStateInfoRefresh{ NetUserInfo, GameRedPag }
