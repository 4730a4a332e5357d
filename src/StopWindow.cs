/*
 * Window whose init, open and refresh hooks are all empty, adding nothing to the base window.
 */
using UnityEngine;
using UnityEngine.UI;

public class StopWindow : UIWindowBase
{
    public override void OnInit()
    {
       
    }

    public override void OnOpen()
    {
        
    }

    public override void OnRefresh()
    {
       
    }
}
