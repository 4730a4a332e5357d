/*
 * On button click, plays an ad through ADEventControl with a callback that dispatches TipsIcon
 * carrying the great-grandparent Image's sprite name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemButton : MonoBehaviour
{ 
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(ShowTips);
    }
    private void ShowTips()
    {   
        MonoSingleton<ADEventControl>.Instance.PlayAvdeo(() =>
        {
            GlobalEvent.DispatchEvent("TipsIcon", transform.parent.parent.parent.GetComponent<Image>().sprite.name);
        });
    }
}
