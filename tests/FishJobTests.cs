using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The fishing jobs (issue 17): going to sea and back, sailing, catching, selling the catch, boat upgrades and bridges,
// each through the host's built program from a saved game at shown level 10. The boat starts at (15, 0, -35) with the
// fish store 15 units south, a fish point 20 north, the open bridge (level 10) 15 east with a fish point behind it and
// the locked one (level 12) 15 west.
public class FishJobTests
{
    /// <summary>Exp for shown level 10 in level.xml (300 gives level 9).</summary>
    private const int LevelTen = 400;

    /// <summary>From the farm to sea: the fishing button, then the scene load.</summary>
    private const string Sea = "wait 5\ntap BtnFish\nwait 3";

    /// <summary>A game past the tutorial with that Exp and gold and the 10 plots the fishing button needs.</summary>
    private static HostSession AtLevel(int exp, float gold, System.Action<StorageData> more = null)
    {
        var session = new HostSession();
        var data = HostSession.PastTutorial(gold, HostSession.Cheapest(10));
        data.Exp = exp;
        more?.Invoke(data);
        session.Save(data, StorageMgr.STORYPLAYEND, StorageMgr.FIRST_COMPLETE);
        return session;
    }

    private static int Capacity(string show)
    {
        return int.Parse(Regex.Match(show, @"船舱容量:(\d+)/").Groups[1].Value);
    }

    [Fact]
    public void FishButtonTakesALevelTenPlayerToSeaAndClosingComesBackToTheFarmAsItWas()
    {
        using (var session = AtLevel(300, 900))
        {
            var below = session.Run("wait 5", "tap BtnFish", "wait 3", "show");
            Assert.Contains("Content: 全新海域场景将在10级开启哦！", below);
            Assert.Contains("world: MainScene", below);
        }
        using (var session = AtLevel(LevelTen, 900, d =>
        {
            d.DiamondNum = 7;
            d.BackpackItemMap[10001] = 5;
            d.FarmerMap[0] = new sFarmerInfo { _id = 0, _warehouseId = 466, _index = 0, _level = 1, _blockIndex = 462 };
        }))
        {
            var shows = HostSession.Shows(session.Run(Sea, "show", "tap btnClose", "wait 5", "show"));
            Assert.Contains("[FishView]", shows[0]);
            Assert.Contains("TextGold: 900\n  TextDiamond: 7\n", shows[0]);
            Assert.Contains("TextLevel: 等级:10", shows[0]);
            Assert.Contains("TextCapacity: 船舱容量:0/15", shows[0]);
            Assert.Contains("world: FishScene, boat at (15.0, 0.0, -35.0)", shows[0]);
            Assert.Contains("[MainView]", shows[1]);
            Assert.Contains("TextGold: 900", shows[1]);
            Assert.Contains("world: MainScene, block 461", shows[1]);
            var saved = session.Saved();
            Assert.Equal(900, saved.GoldNum);
            Assert.Equal(5, saved.BackpackItemMap[10001]);
            Assert.Single(saved.FarmerMap);
        }
    }

    [Fact]
    public void DragSailsTheBoatThatWayAtTenUnitsASecond()
    {
        using (var session = AtLevel(LevelTen, 0))
        {
            var shows = HostSession.Shows(session.Run(Sea, "drag 0 100 1", "show", "drag -100 -100 1", "show"));
            Assert.Contains("boat at (15.0, 0.0, -24.8)", shows[0]);
            Assert.Contains("boat at (7.8, 0.0, -32.0)", shows[1]);
        }
    }

    [Fact]
    public void SailingIntoAFishHooksItAndItLandsInTheHoldUnlessTheBoatSailsAway()
    {
        using (var session = AtLevel(LevelTen, 0))
        {
            var shows = HostSession.Shows(session.Run(Sea, "drag 0 100 2", "show", "drag 0 -100 1", "wait 3", "show",
                "drag 0 100 1", "wait 6", "show"));
            Assert.Contains("FishSlider(Clone)/TextSlider", shows[0]);
            Assert.Equal(0, Capacity(shows[0]));
            Assert.DoesNotContain("FishSlider(Clone)/TextSlider", shows[1]);
            Assert.Equal(0, Capacity(shows[1]));
            Assert.InRange(Capacity(shows[2]), 1, 15);
            Assert.DoesNotContain("TextPrice: 0\n", shows[2]);
        }
    }

    [Fact]
    public void SailingIntoTheStoreSellsTheHoldForTheFishPrices()
    {
        using (var session = AtLevel(LevelTen, 50))
        {
            var shows = HostSession.Shows(session.Run(Sea, "drag 0 100 2", "wait 6", "drag 0 -100 1", "show", "drag 0 -100 2.5", "show"));
            var price = int.Parse(Regex.Match(shows[0], @"TextPrice: (\d+)").Groups[1].Value);
            Assert.True(Capacity(shows[0]) > 0 && price > 0);
            Assert.Contains("TextGold: " + (50 + price) + "\n", shows[1]);
            Assert.Equal(0, Capacity(shows[1]));
            Assert.Contains("TextPrice: 0\n", shows[1]);
            Assert.Equal(50 + price, session.Saved().GoldNum);
        }
    }

    [Fact]
    public void BoatUpgradesSpendGoldOrAnAdAndRaiseHoldRodsAndSpeed()
    {
        using (var session = AtLevel(LevelTen, 1000))
        {
            var shows = HostSession.Shows(session.Run(Sea, "tap BtnBoat", "show", "tap BtnUpgrade3002", "tap BtnUpgrade3003", "tap BtnUpgrade3004",
                "tap BtnUpgrade3002", "wait 1", "show", "tap btnClose", "drag 0 100 1", "show", "drag 0 100 0.6", "wait 1", "show"));
            Assert.Contains("TextName: 船舱\n  TextValue: <color=cyan>15</color> <color=#117799>>></color><color=red>20</color>", shows[0]);
            Assert.Contains("TextGold: 0\n", shows[1]);
            Assert.Contains("TextCapacity: 船舱容量:0/25", shows[1]);
            Assert.Contains("TextValue: <color=cyan>25</color>\n  TextCondition: \n  TextGold: 已满级", shows[1]);
            Assert.Contains("TextValue: <color=cyan>2</color> <color=#117799>>></color><color=red>3</color>", shows[1]);
            Assert.Contains("boat at (15.0, 0.0, -22.8)", shows[2]);
            Assert.Equal(2, Regex.Matches(shows[3], "FishSlider\\(Clone\\)/TextSlider").Count);
            var levels = session.Saved().BoatLevel;
            Assert.Equal(new[] { 0, 2, 1, 1 }, new[] { 3001, 3002, 3003, 3004 }.Select(id => levels[id]));
        }
    }

    [Fact]
    public void AnUpgradeWithoutTheGoldChangesNothing()
    {
        using (var session = AtLevel(LevelTen, 150))
        {
            var output = session.Run(Sea, "tap BtnBoat", "tap BtnUpgrade3002", "show");
            Assert.Contains("TextGold: 150\n", output);
            Assert.Contains("TextCapacity: 船舱容量:0/15", output);
            Assert.Contains("TextValue: <color=cyan>15</color> <color=#117799>>></color><color=red>20</color>", output);
            Assert.Equal(0, session.Saved().BoatLevel[3002]);
            Assert.Equal(150, session.Saved().GoldNum);
        }
    }

    [Fact]
    public void AFullHoldTakesNoMoreFishAndTipsThatItIsFull()
    {
        using (var session = AtLevel(LevelTen, 0, d => d.BoatLevel[3003] = 2))
        {
            var commands = new[] { Sea, "drag 100 0 3" }.Concat(Enumerable.Repeat("wait 0.5\nshow", 60));
            var shows = HostSession.Shows(session.Run(commands.ToArray()));
            Assert.All(shows, s => Assert.InRange(Capacity(s), 0, 15));
            Assert.Contains(shows, s => s.Contains("CommonTip(Clone)/textContent: 船舱容量不足!"));
        }
    }

    [Fact]
    public void AReachedBridgeIsRevealedOnceAndALockedOneShowsItsLevelWhileTouched()
    {
        using (var session = AtLevel(LevelTen, 0))
        {
            var shows = HostSession.Shows(session.Run(Sea, "drag 100 0 1.5", "show", "drag -100 0 3", "show", "drag 100 0 1", "show"));
            Assert.Contains("boat at (30.", shows[0]);
            Assert.DoesNotContain("BridgeLimit", shows[0]);
            Assert.Contains("BridgeLimit(Clone)/Text: Lv:12", shows[1]);
            Assert.Contains("boat at (2.0", shows[1]);
            Assert.DoesNotContain("BridgeLimit", shows[2]);
            Assert.Equal(new[] { 0 }, session.Saved().FishBridges);
        }
    }
}
