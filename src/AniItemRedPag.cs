/*
 * On each enable, fills the "Add" text with the localized AddRedPag string, replacing "@" with
 * Data.RedPagIconAdd at two decimals.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AniItemRedPag : MonoBehaviour
{
    /// <summary>
    /// 开始设置刷新红包随机金额
    /// </summary>
    private void OnEnable()
    {
        ((TMP_Text) GetComponent<UIBase>().GetTextProMesh("Add")).text =
            LanguageManager.GetContentByKey("UIStr/AddRedPag").Replace("@", Data.Instance.RedPagIconAdd.ToString("f2"));
    }
}
