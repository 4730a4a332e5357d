/// <summary>
/// Holds the single string key named for the user's level progress.
/// </summary>
public static class LevelProgress
{
    public const string m_userLevelProgress = "UserLevelProgress";
}
