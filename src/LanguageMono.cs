/*
 * Hides lock objects in Start: each RedPagLock entry is hidden unless isLockLevelRedPag is set,
 * and each InvitionLock entry unless isLockInviteRedPag and isWeChat are both set.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageMono : MonoBehaviour
{
    public List<GameObject> RedPagLock;
    public List<GameObject> InvitionLock;
    private void Start()
    {
        for (int i = 0; i < RedPagLock.Count; i++)
        {
            if (!PlayStutes.isLockLevelRedPag)
            {
                // Zero scale and size, then detaching from the parent, keep the object from
                // showing or taking space under its former parent.
                RedPagLock[i].GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
                RedPagLock[i].GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                RedPagLock[i].transform.parent = null;
            }
        }
        for (int i = 0; i < InvitionLock.Count; i++)
        {
            if (!PlayStutes.isLockInviteRedPag || !PlayStutes.isWeChat)
            {
                InvitionLock[i].GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
                InvitionLock[i].GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                InvitionLock[i].transform.parent = null;
            }
        }

    }
}
