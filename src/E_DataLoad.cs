/// <summary>
/// Two values marking that either local data or network data loaded successfully.
/// </summary>
public enum E_DataLoad { E_LocalDataLoadSucceded, E_NetDataLoadSucceded }
