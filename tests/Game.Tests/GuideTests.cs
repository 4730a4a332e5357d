/*
 * Checks the first-run guide. A fresh player is led through two control demos and then the choose,
 * find and drag steps. Each step is saved as a bool under the GuideRecord key, so progress
 * survives a reopen. ChooseFindAndDrag runs the steps after the demos for both the fresh case and
 * the resumed case. The last test calls SkipGuide and confirms that no guide starts.
 */
using Xunit;

public class GuideTests : GameTest
{
    /// <summary>
    /// Reads the saved flag for one guide step; a step counts as finished only once its flag is
    /// true.
    /// </summary>
    static bool Done(string step) => RecordManager.GetBoolRecord("GuideRecord", step);

    [Fact]
    public void ANewPlayerIsLedThroughTheStepsAndOnlyTheChosenItemCounts()
    {
        var play = OpenLevel(0);
        Assert.True(RunUntil(() => GuideSyetem.Instance.IsStart && GuideSyetem.Instance.GuideStage("ChooseItem"), 6));
        // By the time the choose step is active, both demos are already saved as done, while the
        // choose step itself is still open.
        Assert.True(Done("Control_1") && Done("Control_2") && !Done("ChooseItem"));
        ChooseFindAndDrag(play);
    }

    [Fact]
    public void AGuideLeftAfterTheDemosPlaysAgainFromTheFirstStep()
    {
        // Saving both demos as done without the later steps models a player who left mid-guide;
        // the guide is expected to restart at Control_1 rather than resume at ChooseItem.
        RecordManager.SaveRecord("GuideRecord", "Control_1", true);
        RecordManager.SaveRecord("GuideRecord", "Control_2", true);
        var play = OpenLevel(0);
        Assert.True(RunUntil(() => GuideSyetem.Instance.IsStart, 3));
        Assert.True(GuideSyetem.Instance.GuideStage("Control_1"));
        Assert.True(RunUntil(() => GuideSyetem.Instance.GuideStage("ChooseItem"), 6));
        ChooseFindAndDrag(play);
    }

    /// <summary>The steps after the demos: choose the first list item, find it, drag the picture.</summary>
    static void ChooseFindAndDrag(PlayWindow play)
    {
        // While the guide is up, the play window's root must still take raycasts, otherwise the
        // guided taps could not reach the list.
        Assert.True(play.m_uiRoot.GetComponent<UnityEngine.CanvasGroup>().blocksRaycasts);

        play.GetGameObject("PlayItem0").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(GuideSyetem.Instance.GuideStage("FindItem"));
        Run(1.5f);
        // 1_key is not the chosen item, so tapping it leaves the list as it was; only 1_cup, the
        // entry behind PlayItem0, is taken off.
        Tap(play.GetGameObject("1_key"));
        Assert.Equal(new[] { "1_cup", "1_key", "1_clock", "1_hat" }, ItemsToFind(play));
        Tap(play.GetGameObject("1_cup"));
        Assert.Equal(new[] { "1_key", "1_clock", "1_hat" }, ItemsToFind(play));
        Assert.True(GuideSyetem.Instance.GuideStage("Control_3"));

        // Ending a drag on the game area completes the last step, after which the guide must be
        // off, its window closed and time running at normal speed again.
        play.GetGameObject("GameArea").GetComponent<InputUIDragListener>().OnEndDrag(new UnityEngine.EventSystems.PointerEventData());
        Assert.True(Done("Control_3"));
        Assert.False(GuideSyetem.Instance.IsStart);
        Assert.Null(UIManager.GetUI<GuideWindow>());
        Assert.Equal(1f, UnityEngine.Time.timeScale);
    }

    [Fact]
    public void APlayerWhoFinishedTheGuideDoesNotSeeItAgain()
    {
        SkipGuide();
        OpenLevel(0);
        Run(3);
        Assert.False(GuideSyetem.Instance.IsStart);
        Assert.Null(UIManager.GetUI<GuideWindow>());
    }
}
