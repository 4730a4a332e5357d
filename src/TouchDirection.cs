using UnityEngine;

/// <summary>
/// Called with the touched 2D collider and the finger position.
/// </summary>
public delegate void TouchCallBack(Collider2D item, Vector3 finger);

public enum E_TouchAction{ Tap1, Tap2, Pinching,  DragEnd2, DragBeginDown }
