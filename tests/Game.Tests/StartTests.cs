using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>J1: the game starts from its data file and reaches the package list.</summary>
public class StartTests : GameTest
{
    [Fact]
    public void BootShowsMainSceneWhosePlayButtonReachesThePackageList()
    {
        Boot();

        var root = DataContainer<Data.Root>.Data;
        Assert.NotEmpty(root.packages);
        Assert.Equal(50, QuestManager.Quests.Count);
        Assert.Equal("MainScene", Scene.CurrentScene().name);
        Assert.Equal(new[] { "MenuOverlay", "QuestBanner" }, Scene.Overlays.Select(o => o.name));
        Assert.Equal("bgm_main", BMSoundHelper.BGM);
        Assert.DoesNotContain("MenuOverlay/", Host.Screen());
        // The managers nothing else starts are running: hearts are spent, the last level of every package is a gift.
        HeartManager.UseHeart(1);
        Assert.Equal(4, HeartManager.GetHeartCount());
        Assert.True(GiftManager.IsGiftLevel(root.packages.Length - 1, 59));

        Host.Click("OnClickPlay");

        Assert.Equal("PackageScene", Scene.CurrentScene().name);
        Assert.Equal(root.packages.Count(p => p.isPublished), EngineHost.FindAll<PackageItem>().Count(p => p.gameObject.activeInHierarchy));
    }
}
