/*
 * Lets pointer events pass through the target rectangle: Unity's UI raycast calls
 * IsRaycastLocationValid, and returning false inside the target makes this graphic ignore the hit,
 * while having no target blocks everywhere.
 */
using UnityEngine;
/// <summary>
/// 穿透事件脚本
/// </summary>
public class GuidanceEventPenetrate : MonoBehaviour, ICanvasRaycastFilter
{
    private RectTransform mTagrget;
    /// <summary>
    /// 设置穿透目标
    /// </summary>
    public void SetTarget(RectTransform target)
    {
        mTagrget = target;
    }
    /// <summary>
    /// 判断穿透是否生效
    /// </summary>
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        if (mTagrget == null)
            return true;
        else
            return !RectTransformUtility.RectangleContainsScreenPoint(mTagrget, sp, eventCamera);
    }
}
