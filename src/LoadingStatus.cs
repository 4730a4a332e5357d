/*
 * Application status whose enter, exit and update hooks are empty; its one working member reports
 * whether Unity sees a carrier or local-area network.
 */
using UnityEngine;

/// <summary>
/// 登录执行的主要内容
/// </summary>
public class LoadingStatus : IApplicationStatus
{
    public override void OnEnterStatus()
    {
    }

    public override void OnExitStatus()
    {
    }

    public override void OnUpdate()
    {
    }

    /// <summary> 判断是否有网络进行游戏 </summary>
    public bool IsNetworkReachability()
    {
        // NotReachable and any other value fall through to false.
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaCarrierDataNetwork:
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                return true;
        }

        return false;
    }
}
