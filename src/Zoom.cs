using UnityEngine;

/// <summary>
/// A two-finger pinch scales the content; when it ends the scale springs back between the fitted
/// scale and maxScale.
/// </summary>
public class Zoom : MonoBehaviour
{
    public float maxScale = 2f;

    public void ZoomControl()
    {
        if (Input.touchCount < 2) return;
        Touch a = Input.GetTouch(0), b = Input.GetTouch(1);
        float before = Vector2.Distance(a.position - a.deltaPosition, b.position - b.deltaPosition);
        if (before <= 0) return;
        transform.localScale = transform.localScale * (Vector2.Distance(a.position, b.position) / before);
    }

    public void ZoomBounce()
    {
        float scale = Mathf.Clamp(transform.localScale.x, Data.ScreenRate(), maxScale);
        AnimSystem.Scale(gameObject, transform.localScale, Vector3.one * scale, 0.2f);
    }
}
