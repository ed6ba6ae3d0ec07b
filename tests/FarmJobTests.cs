using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The farm jobs (JOBS.md §2.B 7-12): walking, the crop cycle, the strength boost, buying a plot, selling at the market and
// the price offer, from a game past the tutorial. The player starts on block 461 at (4, 48); a drag of (300, 100) for
// 0.88 s brings it to the middle of the corn field 462, (100, 0) walks east along row 10 towards 463 (100 gold), the
// Market 464, ... and the level-5 Game block 470.
public class FarmJobTests
{
    private const int Corn = 10001;
    private const int Tomato = 10002;

    /// <summary>A game past the tutorial; the blind box on 463 already opened, so walking over it opens no dialog.</summary>
    private static HostSession Session(float gold, int[] cells, params (int id, int num)[] items)
    {
        var data = HostSession.PastTutorial(gold, cells);
        data.BlinkBoxReward[3] = 1;
        foreach (var (id, num) in items)
        {
            data.BackpackItemMap[id] = num;
        }
        return HostSession.Played(data);
    }

    // 7: right and up to the corn field, left to 460; under the settings dialog the same drag goes nowhere. From 460 the
    // walls of the unbought 414 (south) and the farm's edge (west) keep the player there.
    [Fact]
    public void Walking_FollowsTheDrag_ButNotUnderADialogNorOntoAnUnboughtCellOrOffTheFarm()
    {
        using (var s = Session(0, new int[0]))
        {
            var shows = HostSession.Shows(s.Run("wait 0.5", "show", "drag 300 100 0.88", "show", "tap BtnSet", "drag -100 0 1.4", "show",
                "tap btnClose", "wait 0.5", "drag -100 0 1.4", "show", "drag 0 -100 1.5", "show", "drag -100 0 3", "show"));

            Assert.Equal(new[] { "461", "462", "462", "460", "460", "460" }, shows.Select(HostSession.Block));
            Assert.Contains("[SettingDialog]", shows[2]);
        }
    }

    // 8: corn grows 5 s a stage. Sowing hides BtnPlant and shows the countdown; the button is back after each stage with
    // the next action (water, water, harvest); the harvest puts 1 to 3 corn a dirt (16 dirts) into the produce list and the backpack;
    // BtnFruit slides the list.
    [Fact]
    public void CropCycle_SowsWatersTwiceAndHarvests_IntoTheProduceList()
    {
        using (var s = Session(0, new int[0]))
        {
            var output = s.Run("wait 0.5", "drag 300 100 0.88", "show", "tap BtnPlant", "wait 1", "show", "wait 4.5", "show",
                "tap BtnPlant", "wait 5.5", "show", "tap BtnPlant", "wait 5.5", "show", "tap BtnPlant", "wait 1", "show",
                "tap BtnFruit", "wait 1.1", "drag SVFruit 0 0");
            var shows = HostSession.Shows(output);

            Assert.Contains("BtnPlant (button sow)", shows[0]);
            Assert.DoesNotContain("BtnPlant", shows[1]);
            Assert.Contains("text: 00:04", shows[1]);
            Assert.Contains("BtnPlant (button water)", shows[2]);
            Assert.Contains("BtnPlant (button water)", shows[3]);
            Assert.Contains("BtnPlant (button harvest)", shows[4]);
            int corn = s.Saved().BackpackItemMap[Corn];
            Assert.InRange(corn, 16, 48);
            Assert.Contains("text: " + corn + "\n", shows[5]);
            Assert.DoesNotContain("text: " + corn + "\n", shows[4]);
            Assert.Contains("dragged SVFruit to (50.0, 0.0, 0.0)", output);
        }
    }

    // 9: after the ad the countdown runs from 03:00 and, at the field, only the boosted button shows; 180 s on the boost
    // is over: no countdown, both buttons again.
    [Fact]
    public void StrengthBoost_LastsThreeMinutes()
    {
        using (var s = Session(0, new int[0]))
        {
            var shows = HostSession.Shows(s.Run("wait 0.5", "tap BtnEnhance", "wait 2.5", "drag 300 100 0.88", "show", "wait 178", "show"));

            Assert.Contains("TextEnhanceTime: 02:57", shows[0]);
            Assert.Contains("BtnPlantEnhance (button sowSuper)", shows[0]);
            Assert.DoesNotContain("BtnPlant ", shows[0]);
            Assert.DoesNotContain("TextEnhanceTime", shows[1]);
            Assert.Contains("BtnPlant (button sow)\n  BtnPlantEnhance (button sowSuper)", shows[1]);
        }
    }

    // 10: the wall of 463 takes 4 gold a step (its board counts down from 100); at 0 the plot is bought: 15 exp, 4 plots
    // open, the Market's board (150) next to it, and the save has it.
    [Fact]
    public void BuyingAPlot_DrainsGoldStepByStep_ThenOpensIt()
    {
        using (var s = Session(1000, new int[0]))
        {
            var shows = HostSession.Shows(s.Run("wait 0.5", "drag 100 0 1.25", "show", "wait 1", "show"));

            // Part way, in steps of 4: the gold taken is what the board no longer asks.
            int gold = int.Parse(Regex.Match(shows[0], @"TextGold: (\d+)\n").Groups[1].Value);
            int left = int.Parse(Regex.Match(shows[0], @"/textNum: (\d+)").Groups[1].Value);
            Assert.True(left > 0 && left < 100 && left % 4 == 0 && gold == 900 + left, shows[0]);
            Assert.Contains("TextTaskInfo: 4/15", shows[1]);
            Assert.Contains("TextGold: 900", shows[1]);
            Assert.Contains("TextLevelProgress: 15/20", shows[1]);
            Assert.Contains("/textNum: 150", shows[1]);
            var saved = s.Saved();
            Assert.Equal((100f, 15, 900f), (saved.BlockLockMap[463], saved.Exp, saved.GoldNum));
        }
    }

    // 11: 20 corn (10 each) and 5 tomatoes (15 each) go as coins: the list empties, then 275 gold arrives. FARM_SEED=2
    // draws no price offer on this walk.
    [Fact]
    public void Market_SellsTheProduce_ForCoins()
    {
        using (var s = Session(0, new[] { 463, 464 }, (Corn, 20), (Tomato, 5)))
        {
            s.Env["FARM_SEED"] = "2";
            var shows = HostSession.Shows(s.Run("wait 0.5", "show", "drag 100 5 2.2", "show", "wait 3", "show"));

            Assert.Contains("text: 20\n  text: 5\n", shows[0]);
            Assert.DoesNotContain("[SellDialog]", shows[1]);
            Assert.DoesNotContain("text: ", shows[1]);
            Assert.Contains("TextGold: 0", shows[1]);
            Assert.Contains("TextGold: 275", shows[2]);
            Assert.Empty(s.Saved().BackpackItemMap);
        }
    }

    // 12: with FARM_SEED=4 the market offers 4 times the price: the ad takes it (1100 gold), BtnCommon (after 4 s)
    // declines it (275).
    [Fact]
    public void PriceOffer_PaysFourTimesAfterTheAd_TheUsualPriceWhenDeclined()
    {
        foreach (var (answer, gold) in new[] { ("tap BtnMulti", 1100f), ("tap BtnCommon", 275f) })
        {
            using (var s = Session(0, new[] { 463, 464 }, (Corn, 20), (Tomato, 5)))
            {
                s.Env["FARM_SEED"] = "4";
                var shows = HostSession.Shows(s.Run("wait 0.5", "drag 100 5 2.2", "show", "wait 4", answer, "wait 3", "show"));

                Assert.Contains("[SellDialog]", shows[0]);
                Assert.Contains("TextMulti: X4", shows[0]);
                Assert.DoesNotContain("[SellDialog]", shows[1]);
                Assert.Equal(gold, s.Saved().GoldNum);
            }
        }
    }

    // Too little gold: 50 of 463's 100 drain to 2 left, the board stops at 52, the plot stays shut and walled.
    [Fact]
    public void BuyingAPlot_WithTooLittleGold_BuysNothing()
    {
        using (var s = Session(50, new int[0]))
        {
            var shown = HostSession.Shows(s.Run("wait 0.5", "drag 100 0 2", "show"))[0];

            Assert.Contains("TextGold: 2", shown);
            Assert.Contains("/textNum: 52", shown);
            Assert.Equal("462", HostSession.Block(shown));
            Assert.DoesNotContain(463, s.Saved().BlockLockMap.Keys);
        }
    }

    // A level-5 plot at level 1: the Game block 470 shows "lv:5", its wall stops the player and takes no gold.
    [Fact]
    public void BuyingAPlot_AboveThePlayersLevel_TakesNoGold()
    {
        using (var s = Session(1000, new[] { 463, 464, 465, 466, 467, 468, 469 }))
        {
            var shown = HostSession.Shows(s.Run("wait 0.5", "drag 100 3 7", "show"))[0];

            Assert.Contains("/textNum: lv:5", shown);
            Assert.Equal("469", HostSession.Block(shown));
            Assert.Equal(1000f, s.Saved().GoldNum);
            Assert.DoesNotContain(470, s.Saved().BlockLockMap.Keys);
        }
    }

    // Nothing to sell: the same walk as the price offer's (FARM_SEED=7) with an empty backpack opens no offer.
    [Fact]
    public void Market_WithNothingToSell_OffersNothing()
    {
        using (var s = Session(0, new[] { 463, 464 }))
        {
            var shown = HostSession.Shows(s.Run("wait 0.5", "drag 100 5 2.2", "wait 1", "show"))[0];

            Assert.Equal("464", HostSession.Block(shown));
            Assert.DoesNotContain("[SellDialog]", shown);
            Assert.Contains("TextGold: 0", shown);
        }
    }
}
