using UnityEngine;

/// <summary>
/// Prepares the picture that the share window hands to the SDK.
/// </summary>
public class RedShare : MonoSingleton<RedShare>
{
    public Camera _camera;

    /// <summary>
    /// Has NetSys make the share camera once, then captures the screen into NetSys.sspath.
    /// </summary>
    public void InitShareImg()
    {
        StartCoroutine(MonoSingleton<NetSys>.Instance.Share());
        MonoSingleton<NetSys>.Instance.OnClickCapture();
    }

    public void GetShare()
    {
        _camera = new GameObject("ShareCamera").AddComponent<Camera>();
        _camera.transform.SetParent(transform);
    }
}
