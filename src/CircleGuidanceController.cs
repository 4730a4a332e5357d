using UnityEngine;

/// <summary>
/// 圆形遮罩引导: the hole of the mask closes in on the target, and taps inside it pass through.
/// </summary>
public class CircleGuidanceController : MonoBehaviour
{
    public Vector2 center;
    public float radius;

    public void SetTarget(RectTransform target, bool isFollow, float time, Canvas canvas)
    {
        var canvasRect = canvas.GetComponent<RectTransform>();
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, target.position, null, out center);
        Vector3 scale = target.lossyScale;
        float end = new Vector2(target.sizeDelta.x * scale.x, target.sizeDelta.y * scale.y).magnitude / 2;
        AnimSystem.CustomMethodToFloat(r => radius = r, canvasRect.sizeDelta.magnitude, end, time);
        if (GetComponent<GuidanceEventPenetrate>() != null) GetComponent<GuidanceEventPenetrate>().SetTarget(target);
    }
}
