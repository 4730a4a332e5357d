/// <summary>
/// Called with a server reply once it has been read into T.
/// </summary>
public delegate void CallBackNetDel<T>(T data);
