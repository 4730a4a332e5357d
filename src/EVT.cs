/// <summary>
/// 全局事件名: the balance changed, and the network-loading overlay opens or closes.
/// </summary>
public enum EVT { refreshCoin, CloseNetLoading, OpenNetLoading }
