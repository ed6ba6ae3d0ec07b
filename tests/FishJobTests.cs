using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The fishing jobs (issue 17): going to sea and back, sailing, catching, selling the catch, boat upgrades and bridges,
// each through the host's built program from a saved game at shown level 10. The boat starts at (15, 0, -35) with the
// fish store 15 units south, a fish point 20 north, the open bridge (level 10) 15 east with a fish point behind it and
// the locked one (level 12) 15 west.
public class FishJobTests
{
    /// <summary>From the farm to sea: the fishing button, then the scene load.</summary>
    private const string Sea = "wait 0.5\ntap BtnFish\nwait 3";

    /// <summary>A game past the tutorial at shown level 10 (400 exp in level.xml), with that gold and the 10 plots the
    /// fishing button needs.</summary>
    private static HostSession AtLevelTen(float gold, Action<StorageData> more = null)
    {
        var data = HostSession.PastTutorial(gold, HostSession.Cheapest(10));
        data.Exp = 400;
        more?.Invoke(data);
        return HostSession.Played(data);
    }

    /// <summary>The boat of one show is within half a unit of (x, z) (a frame's sailing is 0.2).</summary>
    private static void BoatNear(string show, float x, float z)
    {
        var m = Regex.Match(show, @"boat at \(([-\d.]+), [-\d.]+, ([-\d.]+)\)");
        Assert.True(Math.Abs(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) - x) < 0.5
            && Math.Abs(float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) - z) < 0.5, m.Value);
    }

    private static int Capacity(string show)
    {
        return int.Parse(Regex.Match(show, @"船舱容量:(\d+)/").Groups[1].Value);
    }

    private static float Tilt(string show)
    {
        return float.Parse(Regex.Match(show, @"tilted ([-\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
    }

    private static int Slider(string show)
    {
        return int.Parse(Regex.Match(show, @"FishSlider\(Clone\)/TextSlider: (\d+)%").Groups[1].Value);
    }

    // Below level 10 the button's alert: GuideJobTests.APlotsExpRaisesTheLevelWithItsRewardDialogAndFishingOpensAtTen.
    [Fact]
    public void FishButtonTakesALevelTenPlayerToSeaAndClosingComesBackToTheFarmAsItWas()
    {
        using (var session = AtLevelTen(900, d =>
        {
            d.DiamondNum = 7;
            d.BackpackItemMap[10001] = 5;
            d.FarmerMap[0] = new sFarmerInfo { _id = 0, _warehouseId = 466, _index = 0, _level = 1, _blockIndex = 462 };
        }))
        {
            var shows = HostSession.Shows(session.Run(Sea, "show", "tap btnClose", "wait 1", "show"));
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

    // Parked, the boat rocks between 5 degrees each way over a 4 s loop.
    [Fact]
    public void DragSailsTheBoatThatWayAtTenUnitsASecond()
    {
        using (var session = AtLevelTen(0))
        {
            var rocking = Enumerable.Repeat("wait 0.5\nshow", 8);
            var shows = HostSession.Shows(session.Run(rocking.Prepend(Sea).Append("drag 0 100 1\nshow\ndrag -100 -100 1\nshow").ToArray()));
            Assert.All(shows.Take(8), s => Assert.InRange(Tilt(s), -5, 5));
            BoatNear(shows[8], 15, -25);
            BoatNear(shows[9], 8, -32);
        }
    }

    // Parked on the fish point, a hooked fish (hook times 2 and 3 s there) lands within its time; hook level 2 (1 + 0.5 x 2)
    // fills its bar twice as fast, over the 25 points in half a second of level 0. A hold upgrade keeps the hold shown.
    [Fact]
    public void SailingIntoAFishHooksItAndItLandsInTheHoldUnlessTheBoatSailsAway()
    {
        using (var session = AtLevelTen(200, d => d.BoatLevel[3001] = 2))
        {
            var shows = HostSession.Shows(session.Run(Sea, "drag 0 100 2", "show", "wait 0.5", "show", "drag 0 -100 1", "wait 3", "show",
                "drag 0 100 1", "wait 4", "show", "tap BtnBoat", "tap BtnUpgrade3002", "tap btnClose", "show"));
            Assert.Contains("FishSlider(Clone)/TextSlider", shows[0]);
            Assert.Equal(0, Capacity(shows[0]));
            Assert.True(Slider(shows[1]) - Slider(shows[0]) >= 30, shows[1]);
            Assert.DoesNotContain("FishSlider(Clone)/TextSlider", shows[2]);
            Assert.Equal(0, Capacity(shows[2]));
            Assert.InRange(Capacity(shows[3]), 1, 15);
            Assert.DoesNotContain("TextPrice: 0\n", shows[3]);
            Assert.Contains("TextCapacity: 船舱容量:" + Capacity(shows[3]) + "/20", shows[4]);
            Assert.Contains(Regex.Match(shows[3], @"TextPrice: \d+\n").Value, shows[4]);
        }
    }

    // The hold is kept through a trip back to the farm and out again.
    [Fact]
    public void SailingIntoTheStoreSellsTheHoldForTheFishPrices()
    {
        using (var session = AtLevelTen(50))
        {
            var shows = HostSession.Shows(session.Run(Sea, "drag 0 100 2", "wait 6", "drag 0 -100 1", "show", "tap btnClose", "wait 1", Sea,
                "show", "drag 0 -100 1.5", "show"));
            var price = int.Parse(Regex.Match(shows[0], @"TextPrice: (\d+)").Groups[1].Value);
            Assert.True(Capacity(shows[0]) > 0 && price > 0);
            Assert.Equal(Capacity(shows[0]), Capacity(shows[1]));
            Assert.Contains("TextPrice: " + price + "\n", shows[1]);
            Assert.Contains("TextGold: " + (50 + price) + "\n", shows[2]);
            Assert.Equal(0, Capacity(shows[2]));
            Assert.Contains("TextPrice: 0\n", shows[2]);
            Assert.Equal(50 + price, session.Saved().GoldNum);
        }
    }

    [Fact]
    public void BoatUpgradesSpendGoldOrAnAdAndRaiseHoldRodsAndSpeed_NotWithoutTheGold()
    {
        using (var session = AtLevelTen(1000))
        {
            // The gold runs out at the third upgrade; the speed's next (600 gold) is then refused. The hold's last cost is
            // offered at level 2.
            var output = session.Run(Sea, "tap BtnBoat", "show", "tap BtnUpgrade3002", "tap BtnUpgrade3003", "tap BtnUpgrade3004",
                "tap BtnUpgrade3002", "tap BtnUpgrade3004", "wait 1", "show", "tap btnClose", "drag 0 100 1", "show", "drag 0 100 0.6", "wait 1", "show");
            Assert.DoesNotContain("no such active object", output);
            var shows = HostSession.Shows(output);
            Assert.Contains("TextName: 船舱\n  TextValue: <color=cyan>15</color> <color=#117799>>></color><color=red>20</color>", shows[0]);
            Assert.Contains("TextGold: 0\n", shows[1]);
            Assert.Contains("TextCapacity: 船舱容量:0/25", shows[1]);
            Assert.Contains("BtnUpgrade3002 (button)\n  TextName: 船舱\n  TextValue: <color=cyan>25</color> <color=#117799>>></color><color=red>30</color>\n  TextCondition: \n  TextGold: 1000", shows[1]);
            Assert.Contains("TextValue: <color=cyan>2</color> <color=#117799>>></color><color=red>3</color>", shows[1]);
            BoatNear(shows[2], 15, -23);
            Assert.Equal(2, Regex.Matches(shows[3], "FishSlider\\(Clone\\)/TextSlider").Count);
            var levels = session.Saved().BoatLevel;
            Assert.Equal(new[] { 0, 2, 1, 1 }, new[] { 3001, 3002, 3003, 3004 }.Select(id => levels[id]));
        }
    }

    // Behind the open bridge the fish take 2 and 3; one rod fills the hold to 14 of 15, and from then on (a fish waiting in
    // reach as the last lands included), in the tip's cooldown and later, no fish is hooked.
    [Fact]
    public void AFullHoldTakesNoMoreFishAndTipsThatItIsFull()
    {
        using (var session = AtLevelTen(0))
        {
            var commands = new[] { Sea, "drag 100 0 3" }.Concat(Enumerable.Repeat("wait 0.5\nshow", 100));
            var shows = HostSession.Shows(session.Run(commands.ToArray()));
            Assert.All(shows, s => Assert.InRange(Capacity(s), 0, 15));
            var tip = Array.FindIndex(shows, s => s.Contains("CommonTip(Clone)/textContent: 船舱容量不足!"));
            Assert.True(tip >= 0);
            Assert.All(shows.Where(s => Capacity(s) == 14), s => Assert.DoesNotContain("FishSlider(Clone)/TextSlider", s));
            Assert.All(shows.Skip(tip + 1), s => Assert.DoesNotContain("FishSlider(Clone)/TextSlider", s));
        }
    }

    [Fact]
    public void AReachedBridgeIsRevealedOnceAndALockedOneShowsItsLevelWhileTouchedAndKeepsTheBoatOut()
    {
        using (var session = AtLevelTen(0))
        {
            // Round the locked bridge's north end and south: the wall of the water behind it (z -20) keeps the boat out.
            var shows = HostSession.Shows(session.Run(Sea, "drag 100 0 1.5", "show", "drag -100 0 3", "show", "drag 100 0 1", "show",
                "drag 0 100 2", "drag -100 0 3", "drag 0 -100 2", "show"));
            BoatNear(shows[0], 30, -35);
            Assert.DoesNotContain("BridgeLimit", shows[0]);
            Assert.Contains("BridgeLimit(Clone)/Text: Lv:12", shows[1]);
            BoatNear(shows[1], 2, -35);
            Assert.DoesNotContain("BridgeLimit", shows[2]);
            BoatNear(shows[3], -18.4f, -17);
            Assert.Equal(new[] { 0 }, session.Saved().FishBridges);
        }
    }
}
