/*
 * Announces the start of a drag by dispatching DragBeginDown through GlobalEvent.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PinchDown : MonoBehaviour , IBeginDragHandler
{
    public void OnBeginDrag(PointerEventData eventData)
    {
        GlobalEvent.DispatchEvent(E_TouchAction.DragBeginDown);
    }
}
