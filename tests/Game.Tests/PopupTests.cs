/*
 * Drives popups both through real entry points (the back key on the main scene) and by name
 * through Show, whose callback stores each close's value in result. The escape key and every close
 * button are tried in turn, so each popup is checked both for what it shows and for what it hands
 * back.
 */
using UnityEngine;
using Xunit;

/// <summary>J26: the exit popup on the main scene's back key, and the results the rate-us and
/// package-clear popups close with (NewBoardPopup is J11's).</summary>
public class PopupTests : GameTest
{
    object result;

    void Show(string popup, object param = null) { Scene.ShowPopup(popup, param, r => result = r); }

    [Fact]
    public void BackOnTheMainSceneAsksToQuitAndOnlyQuitQuits()
    {
        Boot();
        // Each way out of ExitPopup other than Quit must close it and leave the engine's quit flag
        // unset; the loop reopens the popup with Escape each round.
        foreach (var stay in new[] { "OnClickPlayOn", "OnClickClose", "OnEscape" })
        {
            Scene.Escape();
            Assert.Equal("ExitPopup", Scene.CurrentPopup().name);
            Host.Click(stay);
            Assert.Null(Scene.CurrentPopup());
            Assert.False(EngineHost.QuitRequested);
        }

        Scene.Escape();
        Host.Click("OnClickQuit");

        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void RateUsPopupsAreTrueOnlyFromPositiveAndPackageClearTellsWhetherItWasTheLast()
    {
        Boot();
        foreach (var popup in new[] { "HavingFunPopup", "FeedbackPopup" })
        {
            foreach (var button in new[] { "OnClickPositive", "OnClickNegative", "OnClickClose", "OnEscape" })
            {
                Show(popup);
                Host.Click(button);
                Assert.Null(Scene.CurrentPopup());
                // Only the positive button closes with true; negative, close and escape all close
                // with false.
                Assert.Equal((object)(button == "OnClickPositive"), result);
            }
        }

        Show("PackageClearPopup", true);
        Assert.Contains("PackageClearPopup/clearText \"Completed all the packages!\\nPlease wait new package.\"", Host.Screen());
        Host.Click("OnClickOK");
        Show("PackageClearPopup", false);
        Assert.Contains("PackageClearPopup/clearText \"Congratulations!\\nChallenge next package!\"", Host.Screen());
        Host.Click("OnEscape");
        Assert.Null(Scene.CurrentPopup());
        // result held false from the last rate-us close, so null here shows the escaped
        // package-clear popup called back with null rather than leaving the old value.
        Assert.Null(result);
    }
}
