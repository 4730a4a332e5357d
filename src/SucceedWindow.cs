/*
 * Level-complete window that offers a share, the next level or a return to the game window.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SucceedWindow : UIWindowBase
{
    public override void OnInit()
    {
        GetButton("Btn_Push").onClick.AddListener(() => { GameStatus2.OpenShareWD(null); });
        GetButton("Btn_GoNextLevel").onClick.AddListener(() =>
        {
            // With 20 levels, UnlockLevel 19 meets 19 >= 20 - 1, so the player goes back to the
            // game window. A future unlock time opens the unlock-wait window; otherwise the next
            // level plays.
            if (MonoSingleton<Data>.Instance.UnlockLevel >= PathData.AllJsonLevelData().data.Count - 1)
            { 
                CloseThisWindow();
                GameStatus2.OpenGameWD(null);
            }
            else if (MonoSingleton<Data>.Instance.NextLevelUnlockTime > System.DateTime.Now)
            {
                GameStatus2.OpenNextLevelUnlockWD(null);
                CloseThisWindow();
            }
            else
            {
                GameStatus2.OpenPlayWD(null);
                CloseThisWindow();
            }
        });
        GetButton("Btn_Close").onClick.AddListener(()=> { CloseThisWindow(); GameStatus2.OpenGameWD(null); });
    }

    public override void OnOpen()
    {
        MonoSingleton<ADEventControl>.Instance.InitReceiveAD(1080);
    }

    public override void Liuhai()
    {
    }


}
