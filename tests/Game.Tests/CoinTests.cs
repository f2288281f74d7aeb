using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J16: coins are added and used through the wallet; the top bar shows hearts, coins and
/// stars as the scene and the popup over it call for.</summary>
public class CoinTests : GameTest
{
    /// <summary>Which of the bar's hearts, coins and stars show, as "hcs" with "-" for hidden.</summary>
    static string Bar()
    {
        var bar = Scene.Overlays.First(o => o.name == "MenuOverlay").transform;
        return string.Concat(new[] { "heartRoot", "coinRoot", "starRoot" }.Select((r, i) => bar.Find(r).gameObject.activeSelf ? "hcs"[i] : '-'));
    }

    [Fact]
    public void CoinsChangeOnTheBarWhichFollowsTheSceneAndPopup()
    {
        Boot();
        Assert.Equal("---", Bar());
        CoinManager.Add(120, "game");
        CoinManager.Use(20, "Store_test");
        Assert.Equal(100, PriveLio.Wallet.GetItemCount("coin"));

        Host.Click("OnClickPlay");
        Host.Click("OnClickClaim");
        Host.Wait(3);
        Assert.Equal("hcs", Bar());
        Assert.Contains("MenuOverlay/coinRoot/coinCountText \"101\"", Host.Screen());
        Assert.Contains("MenuOverlay/starRoot/starCountText \"" + DataContainer<Data.Root>.Data.TotalEarnedStarCount + "\"", Host.Screen());

        Host.Click("MenuOverlayHandler", 0, "OnClickStore");
        Assert.Equal("hc-", Bar());
        Assert.Equal(Scene.PopupCamera.depth + 1, Scene.Overlays.First(o => o.name == "MenuOverlay").GetComponentInChildren<Camera>().depth);
        Host.Click("OnClickClose");
        Assert.Equal("hcs", Bar());

        // The bar's back leads to the title, where the bar stays hidden after the exit question is declined.
        Host.Click("MenuOverlayHandler", 0, "OnClickBack");
        Assert.Equal("MainScene", Scene.CurrentScene().name);
        Assert.Equal("---", Bar());
        Scene.Escape();
        Host.Click("OnClickPlayOn");
        Assert.Equal("MainScene", Scene.CurrentScene().name);
        Assert.Equal("---", Bar());
    }
}
