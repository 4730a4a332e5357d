/// <summary>
/// Global event names: the balance changed, and the network-loading overlay opens or closes.
/// </summary>
public enum EVT { refreshCoin, CloseNetLoading, OpenNetLoading }
