/*
 * Drives a level's play window through taps, drags and pinches, and checks what gets saved. Found
 * items go into the UserLevelProgress0 record, and a miss shows an error mark and briefly locks
 * input. Finishing a level raises UnlockLevel, with a wait from the fourth level on, and the pause
 * window keeps its toggles. NextLevelTests checks the wait window, which holds the next level back
 * until its time comes or an ad is watched.
 */
using System;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    [Fact]
    public void FindingAnItemSavesItAndTakesItOffTheListAcrossARestart()
    {
        SkipGuide();
        var play = OpenLevel(0);
        Assert.Equal(new[] { "1_cup", "1_key", "1_clock", "1_hat" }, ItemsToFind(play));
        Tap(play.GetGameObject("1_key"));
        // Each find is saved at once under the level's record, keyed by the item name, which is
        // why reopening the level shows the same shortened list.
        Assert.True(RecordManager.GetBoolRecord("UserLevelProgress0", "1_key"));
        Assert.Equal(new[] { "1_cup", "1_clock", "1_hat" }, ItemsToFind(play));

        play = OpenLevel(0);
        Assert.Equal(new[] { "1_cup", "1_clock", "1_hat" }, ItemsToFind(play));
    }

    [Fact]
    public void OnAScreenTallerThanSixteenByNineTheTopBarKeepsItsRoomForTheNotch()
    {
        SkipGuide();
        // The finally puts the height back to 2340, so a failed assertion cannot leak the taller
        // screen into later tests.
        Screen.height = 2100;
        try { Assert.Equal(200, OpenLevel(0).GetRectTransform("TapBG").sizeDelta.y); }
        finally { Screen.height = 2340; }
    }

    [Fact]
    public void AMissShowsTheErrorMarkLocksInputAndEveryFourthPlaysAnAd()
    {
        SkipGuide();
        var play = OpenLevel(0);
        var empty = new Vector2(300, 1600);
        // A tap at (300, 1600) hits no item and counts as a miss.
        Tap(empty);
        Assert.NotNull(play.transform.Find("ErrorIcon"));
        // Right after a miss input is locked, so this tap on a real item is ignored; 1.5 seconds
        // later the same tap counts.
        Tap(play.GetGameObject("1_cup"));
        Assert.Contains("1_cup", ItemsToFind(play));
        Run(1.5f);
        Tap(play.GetGameObject("1_cup"));
        Assert.DoesNotContain("1_cup", ItemsToFind(play));

        // Three more misses, each taken after the lock has worn off, make four in all, and the
        // fourth starts an ad.
        for (int i = 0; i < 3; i++) { Run(1.5f); Tap(empty); }
        Assert.True(MonoSingleton<ADEventControl>.Instance.ADisShow);
    }

    [Fact]
    public void FindingTheLastItemUnlocksTheNextLevelWithAWaitFromTheFourthOn()
    {
        SkipGuide();
        var play = OpenLevel(0);
        foreach (var item in ItemsToFind(play)) Tap(play.GetGameObject(item));
        // Level 0 is one of the first levels, so the next level unlocks with no wait and a red
        // packet follows.
        Assert.Equal(1, Data.Instance.UnlockLevel);
        Assert.True(Data.Instance.NextLevelUnlockTime < DateTime.Now);
        Assert.NotNull(UIManager.GetUI<RedPagWindow>());

        // Finishing level 3, the fourth level, starts a wait of more than nine minutes before
        // level 4 opens.
        Data.Instance.UnlockLevel = 3;
        play = OpenLevel(3);
        foreach (var item in ItemsToFind(play)) Tap(play.GetGameObject(item));
        Assert.Equal(4, Data.Instance.UnlockLevel);
        Assert.True(Data.Instance.NextLevelUnlockTime > DateTime.Now.AddMinutes(9));
    }

    [Fact]
    public void PauseTogglesPersistRestartClearsTheLevelAndMainMenuGoesBack()
    {
        SkipGuide();
        var play = OpenLevel(0);
        Tap(play.GetGameObject("1_cup"));
        play.GetButton("Btn_Pause").onClick.Invoke();
        var pause = UIManager.GetUI<PauseWindow>();
        // Turning the music toggle off saves the volume as the string "0" in PlayerPrefs and swaps
        // the toggle's sprite.
        pause.GetToggle("Tgl_BG").isOn = false;
        pause.GetToggle("Tgl_Push").isOn = false;
        Assert.Equal("0", PlayerPrefs.GetString("MusicVolume"));
        Assert.False(Data.Instance.Push);
        Assert.Equal("window-pause-music2", pause.GetImage("IMG_BG").sprite.name);
        // Restarting closes the pause window and clears every saved find of level 0, so the list
        // refills to its four items.
        pause.GetButton("Btn_Afresh").onClick.Invoke();
        Assert.Null(UIManager.GetUI<PauseWindow>());
        Assert.Equal(0, RecordManager.GetData("UserLevelProgress0").Count);
        Assert.True(RunUntil(() => ItemsToFind(UIManager.GetUI<PlayWindow>()).Length == 4));

        UIManager.GetUI<PlayWindow>().GetButton("Btn_Pause").onClick.Invoke();
        UIManager.GetUI<PauseWindow>().GetButton("Btn_Continue").onClick.Invoke();
        Assert.Null(UIManager.GetUI<PauseWindow>());
        UIManager.GetUI<PlayWindow>().GetButton("Btn_Pause").onClick.Invoke();
        UIManager.GetUI<PauseWindow>().GetButton("Btn_GotoMain").onClick.Invoke();
        Assert.NotNull(UIManager.GetUI<GameWindow>());
        Assert.Null(UIManager.GetUI<PlayWindow>());
    }

    [Fact]
    public void ADoubleTapZoomsAndADragMovesThePicture()
    {
        SkipGuide();
        var play = OpenLevel(0);
        var content = play.GetRectTransform("SV_Content");
        // The picture starts scaled by Data.ScreenRate(), and a double tap sets the scale to 1.
        Assert.Equal(Data.ScreenRate(), content.localScale.x);
        Tap(new Vector2(300, 1600), 2);
        Assert.Equal(1f, content.localScale.x);

        var drag = new UnityEngine.EventSystems.PointerEventData { delta = new Vector2(-100, 0) };
        var zoom = play.GetGameObject("GameArea").GetComponent<PinchZoom>();
        zoom.OnBeginDrag(drag);
        zoom.OnDrag(drag);
        zoom.OnEndDrag(drag);
        // A one-finger drag of -100 moves the content by exactly that delta.
        Assert.Equal(-100f, content.anchoredPosition.x);

        // Two fingers 200 apart move to 500: the picture zooms by 2.5, and the end of the pinch
        // springs it back to the largest zoom.
        Input.SetTouches(new Touch { position = new Vector2(290, 1200), deltaPosition = new Vector2(-150, 0), phase = TouchPhase.Moved },
                         new Touch { position = new Vector2(790, 1200), deltaPosition = new Vector2(150, 0), phase = TouchPhase.Moved });
        // The earlier finger positions are position minus delta, 440 and 640, which is where the
        // starting spread of 200 comes from.
        zoom.OnDrag(drag);
        Assert.Equal(2.5f, content.localScale.x, 3);
        zoom.OnEndDrag(drag);
        Input.SetTouches();
        Run(0.5f);
        Assert.Equal(2f, content.localScale.x, 3);
        // Springing back changes only the scale; the -100 offset from the earlier drag stays.
        Assert.Equal(-100f, content.anchoredPosition.x);
    }
}

public class NextLevelTests : GameTest
{
    [Fact]
    public void TheNextLevelWaitsUntilItsTimeOrAnAd()
    {
        SkipGuide();
        // With a ten-minute wait ahead, the countdown on the wait window must start at 09 minutes.
        Data.Instance.UnlockLevel = 4;
        Data.Instance.NextLevelUnlockTime = DateTime.Now.AddMinutes(10);
        StartToLevelList();
        GameStatus2.OpenSucceedWD(null);
        UIManager.GetUI<SucceedWindow>().GetButton("Btn_GoNextLevel").onClick.Invoke();
        var wait = UIManager.GetUI<NextLevelUnlockWindow>();
        Assert.StartsWith("还有09:", wait.GetTextProMesh("TMP_TimeUnlock").text);
        // After its ad, the unlock button opens level 4 even though time is still left on the
        // wait.
        wait.GetButton("Btn_unlock").onClick.Invoke();
        Assert.True(RunUntil(() => UIManager.GetUI<PlayWindow>() != null, 2));
        Assert.Equal(4, UIManager.GetUI<PlayWindow>()._levelNum);

        // With a one-minute wait the play window does not open; moving the time to now lets the
        // wait window open the level by itself within a second.
        Data.Instance.NextLevelUnlockTime = DateTime.Now.AddMinutes(1);
        GameStatus2.OpenNextLevelUnlockWD(null);
        Assert.Null(UIManager.GetUI<PlayWindow>());
        Data.Instance.NextLevelUnlockTime = DateTime.Now;
        Assert.True(RunUntil(() => UIManager.GetUI<PlayWindow>() != null, 1));
    }
}
