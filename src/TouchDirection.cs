/*
 * Reads touches each frame and sends tap, double-tap and pinch events through
 * GlobalEvent.DispatchEvent. A first tap is not sent at once but kept as pending state, so Update
 * can either pair it with a nearby second tap or release it through FlushTap once the time window
 * lapses. A finger that travels too far from its touch-down point stops counting as a tap.
 */
using UnityEngine;

public delegate void TouchCallBack(Collider2D item, Vector3 finger);

public enum E_TouchAction{ Tap1, Tap2, Pinching,  DragEnd2, DragBeginDown }

/// <summary>
/// Turns touches into E_TouchAction events. A tap that no second tap follows within
/// c_doubleTapTime raises Tap1 with its screen point and the collider under it (or null); a second
/// tap near the first raises Tap2; two fingers raise Pinching.
/// </summary>
public class TouchDirection : MonoBehaviour
{
    private const float c_doubleTapTime = 0.3f;
    /// <summary>
    /// Pixels a finger may travel from touch-down and still be a tap; moving 31 px sets _moved.
    /// </summary>
    private const float c_tapMove = 30f;
    private const float c_doubleTapDistance = 80f;

    private Vector2 _downPos;
    private bool _moved;
    private bool _pending;
    private Vector2 _pendingPos;
    private Collider2D _pendingHit;
    private float _pendingTime;

    void Update()
    {
        // Runs before input is read, so a stale pending tap is sent as Tap1 even on frames with no
        // touch.
        if (_pending && Time.realtimeSinceStartup - _pendingTime > c_doubleTapTime) FlushTap();
        if (Input.touchCount >= 2)
        {
            // Setting _moved keeps the last finger's release, after a pinch, from also counting as
            // a tap.
            _moved = true;
            GlobalEvent.DispatchEvent(E_TouchAction.Pinching);
            return;
        }
        if (Input.touchCount != 1) return;
        var touch = Input.GetTouch(0);
        switch (touch.phase)
        {
            case TouchPhase.Began:
                _downPos = touch.position;
                _moved = false;
                break;
            case TouchPhase.Moved:
                if (Vector2.Distance(_downPos, touch.position) > c_tapMove) _moved = true;
                break;
            case TouchPhase.Ended:
                if (_moved) break;
                // A second tap within 80 px of the pending one sends Tap2 and drops the pending
                // Tap1.
                if (_pending && Vector2.Distance(_pendingPos, touch.position) < c_doubleTapDistance)
                {
                    _pending = false;
                    GlobalEvent.DispatchEvent(E_TouchAction.Tap2, touch.position);
                    break;
                }
                // A farther second tap first flushes the older tap as Tap1, then becomes pending
                // itself.
                if (_pending) FlushTap();
                _pending = true;
                _pendingPos = touch.position;
                _pendingHit = Physics2D.OverlapPoint(touch.position);
                _pendingTime = Time.realtimeSinceStartup;
                break;
        }
    }

    private void FlushTap()
    {
        _pending = false;
        GlobalEvent.DispatchEvent(E_TouchAction.Tap1, _pendingPos, _pendingHit);
    }
}
