using UnityEngine;

/// <summary>
/// The hint's mask over the picture: taps on its target pass through it.
/// </summary>
public class CircleGuidanceController : MonoBehaviour
{
    public void SetTarget(RectTransform target, bool isFollow, float time, Canvas canvas)
    {
        GetComponent<GuidanceEventPenetrate>().SetTarget(target);
    }
}
