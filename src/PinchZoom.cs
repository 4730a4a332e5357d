/*
 * Routes drags on this object to a ScrollRect, forwarding begin and move only for a single touch
 * so a two-finger pinch zooms through the content's Zoom instead of scrolling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
///放大世界
/// </summary>
public class PinchZoom : MonoBehaviour , IDragHandler,IEndDragHandler ,IBeginDragHandler
{
    public ScrollRect scrollRect;
    public void OnDrag(PointerEventData eventData)
    {
        scrollRect.content.GetComponent<Zoom>().ZoomControl();
        if (Input.touchCount <=1)
        {
            scrollRect.OnDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (Input.touchCount <= 1)
        {
            scrollRect.OnEndDrag(eventData);
        }
        else
        {
            // Ending a multi-touch drag lets Zoom bounce back and broadcasts DragEnd2; the
            // ScrollRect drag is ended in every case.
            scrollRect.content.GetComponent<Zoom>().ZoomBounce();
            GlobalEvent.DispatchEvent(E_TouchAction.DragEnd2);
        }
        scrollRect.OnEndDrag(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Input.touchCount <= 1)
        {
            scrollRect.OnBeginDrag(eventData);
        }
    }
}
