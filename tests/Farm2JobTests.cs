using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The farm jobs of JOBS.md §2.B 13-20: warehouses, workers, the fruit tree, animals and the pig gift, the vehicle,
// the map and teleport, NPC sayings, from a game past the tutorial. The player starts on block 461 at (4, 48) and
// walks 7 units a second; a drag of (100, 0) walks east along row 10: 462 corn, 463 blind box (already opened),
// 464 Market, 465 Hennery, 466 Warehouse (its billboard shows within 8.5 units), 467 CattleFarm.
public class Farm2JobTests
{
    private const int Corn = 10001;
    private const int Tomato = 10002;
    private const int House = 466;

    private static HostSession Session(float gold, int[] cells, Action<StorageData> setup = null)
    {
        var data = HostSession.PastTutorial(gold, cells);
        data.BlinkBoxReward[3] = 1;
        setup?.Invoke(data);
        return HostSession.Played(data);
    }

    /// <summary>Warehouse 466 at a level, holding corn and tomatoes (sunflowers 0).</summary>
    private static Action<StorageData> Stock(int level, int corn, int tomato)
    {
        return data => data.WarehouseMap[House] = new WarehouseInfo
        {
            _index = House, _level = level,
            _itemInfoMap = new Dictionary<int, ItemInfo>
            {
                [Corn] = new ItemInfo(Corn, corn),
                [Tomato] = new ItemInfo(Tomato, tomato),
                [10003] = new ItemInfo(10003, 0),
            },
        };
    }

    // 13: near the warehouse its billboard counts each crop against the capacity; walking in empties it into the
    // produce list.
    [Fact]
    public void Warehouse_ShowsItsStockNearby_AndWalkingInCollectsIt()
    {
        using (var s = Session(0, new[] { 415, 416, 463, 464, 465, House }, Stock(0, 20, 5)))
        {
            var shows = HostSession.Shows(s.Run("wait 0.5", "drag 100 0 2.6", "show", "drag 100 0 1.2", "wait 2", "show"));

            Assert.Contains("textNum1: 20/100\n  slider2 (slider 0.05)\n  textNum2: 5/100", shows[0]);
            Assert.DoesNotContain("text: ", shows[0]);
            Assert.Equal("466", HostSession.Block(shows[1]));
            Assert.Contains("textNum1: 0/100", shows[1]);
            Assert.Contains("text: 20\n  text: 5\n", shows[1]);
            var saved = s.Saved();
            Assert.Equal((20, 5), (saved.BackpackItemMap[Corn], saved.BackpackItemMap[Tomato]));
            Assert.Equal(0, saved.WarehouseMap[House]._itemInfoMap[Corn]._itemNum);
        }
    }

    // 14: level 1 to 2 for 2000 gold, 2 to 3 for 4000 (capacity 150, 200, 250), then "已满级" and no button; the ad
    // button collects the warehouse and closes the list.
    [Fact]
    public void WarehouseList_UpgradesForGoldToTheTop_AndTheAdCollectsAll()
    {
        using (var s = Session(7000, new[] { 415, 416, 463, 464, 465, House }, Stock(1, 20, 5)))
        {
            var shows = HostSession.Shows(s.Run("wait 0.5", "tap BtnWarehouse", "show", "tap btn", "show", "tap btn", "show",
                "tap BtnReward", "wait 1", "show"));

            Assert.Contains("textLevel: level:1", shows[0]);
            Assert.Contains("textInfo: <color=#000000>150</color>", shows[0]);
            Assert.Contains("textNum: 2K", shows[0]);
            Assert.Contains("textLevel: level:2", shows[1]);
            Assert.Contains("textInfo: <color=#000000>200</color>", shows[1]);
            Assert.Contains("TextGold: 5K", shows[1]);
            Assert.Contains("textLevel: 已满级", shows[2]);
            Assert.Contains("textInfo: <color=#000000>250</color>", shows[2]);
            Assert.DoesNotContain("btn (button", shows[2]);
            Assert.Contains("TextGold: 1K", shows[2]);
            Assert.DoesNotContain("[WarehouseDialog]", shows[3]);
            Assert.Contains("text: 20\n  text: 5\n", shows[3]);
            var saved = s.Saved();
            Assert.Equal((3, 1000f), (saved.WarehouseMap[House]._level, saved.GoldNum));
            Assert.Equal(20, saved.BackpackItemMap[Corn]);
        }
    }

    // With 3000 gold level 1 to 2 takes 2000; the button stays bound, but 2 to 3 (4000) with the 1000 left does
    // nothing.
    [Fact]
    public void WarehouseUpgrade_WithoutTheGold_DoesNothing()
    {
        using (var s = Session(3000, new[] { 415, 416, 463, 464, 465, House }, Stock(1, 0, 0)))
        {
            var shows = HostSession.Shows(s.Run("wait 0.5", "tap BtnWarehouse", "tap btn", "show", "tap btn", "show"));

            Assert.All(shows, shown => Assert.Contains("btn (button btn0)", shown));
            Assert.All(shows, shown => Assert.Contains("textLevel: level:2", shown));
            Assert.All(shows, shown => Assert.Contains("TextGold: 1K", shown));
            Assert.Equal((2, 1000f), (s.Saved().WarehouseMap[House]._level, s.Saved().GoldNum));
        }
    }

    // 15: one row per slot of 466 (462 corn 500, 421 tomato 1000, 425 sunflower 1500; the last row's button is the
    // one tapped). Hiring spends 1500, upgrading 900 and raises the speed to 110 %; the farmer walks to 425 and sows
    // it: its 15 s countdown shows. The gold box of 463 then brings 300, so the gold equals the corn slot's 500:
    // BtnWorker's badge (newer) shows.
    [Fact]
    public void Workers_HireAndUpgrade_AndTheFarmerSowsItsField()
    {
        using (var s = Session(2600, new[] { 421, 425, 463, 464, 465, House }, d => d.BlinkBoxReward.Clear()))
        {
            var output = s.Run("wait 0.5", "tap BtnWorker", "show", "tap btn", "show", "tap btn", "show",
                "tap btnClose", "wait 27", "show", "drag 100 0 2", "wait 3", "tap BtnCommonReward", "wait 3", "tap newer");
            var shows = HostSession.Shows(output);

            Assert.Equal(new[] { "500", "1K", "1.5K" }, Regex.Matches(shows[0], @"textState: 解锁\n.*\n  textNum: (.*)")
                .Select(m => m.Groups[1].Value));
            Assert.Contains("TextGold: 1.1K", shows[1]);
            Assert.Contains("textLevel: LV1\n  textState: 升级\n  textInfo: 100%<color=#008000>(+10%)</color>\n"
                + "  textNum: 900", shows[1]);
            Assert.Contains("TextGold: 200", shows[2]);
            Assert.Contains("textLevel: LV2\n  textState: 升级\n  textInfo: 110%", shows[2]);
            Assert.Matches(@"\[MainView\][^\[]*  text: 00:(0\d|1[0-5])\n", shows[3]);
            Assert.Contains("tapped newer", output);
            var farmer = Assert.Single(s.Saved().FarmerMap.Values);
            Assert.Equal((House, 2, 1, 425), (farmer._warehouseId, farmer._index, farmer._level, farmer._blockIndex));
        }
    }

    // Hiring the corn worker (500 of 700) leaves 200, below its upgrade (300); the gold box of 463 then brings 300 while
    // the list is open: the row, drawn short of its upgrade, takes no hire price again when tapped.
    [Fact]
    public void Workers_ARowHiredShortOfItsUpgrade_TakesNoHirePriceAgain()
    {
        using (var s = Session(700, new[] { 421, 425, 463, 464, 465, House }, d => d.BlinkBoxReward.Clear()))
        {
            var shows = HostSession.Shows(s.Run("wait 0.5", "drag 100 0 2", "wait 3", "tap BtnCommonReward", "tap BtnWorker",
                "tap btn#1", "wait 3", "show", "tap btn#1", "show"));

            Assert.All(shows, shown => Assert.Contains("TextGold: 500", shown));
            Assert.Equal(500f, s.Saved().GoldNum);
        }
    }

    // The corn farmer brings 52 after two crops to a warehouse holding 90 of 100: it takes 10 and refuses the rest.
    [Fact]
    public void FullWarehouse_RefusesWhatTheFarmerBringsBeyondItsCapacity()
    {
        var farmer = new sFarmerInfo { _warehouseId = House, _index = 0, _blockIndex = 462, _speedAdd = 10 };
        using (var s = Session(0, new[] { 415, 416, 463, 464, 465, House }, d =>
        {
            Stock(0, 90, 0)(d);
            d.FarmerMap[0] = farmer;
        }))
        {
            var shows = HostSession.Shows(s.Run("wait 0.5", "drag 100 0 2.7", "wait 85", "show", "wait 25", "show"));

            Assert.Contains("textNum1: 90/100", shows[0]);
            Assert.Contains("textNum1: 仓库已满", shows[1]);
            Assert.Equal(100, s.Saved().WarehouseMap[House]._itemInfoMap[Corn]._itemNum);
        }
    }

    // 16: at the tree (462, then south to 324 and east to 325) BtnAppleTree shows; each 600 px swipe drops one of the 5
    // apples and the slider falls; at the last the view closes and the apples are in the backpack. Walking out and back
    // in shows no button while the tree regrows (recoverTime 60 s), and the button again after it. The one-click
    // harvest (AD block 374, east to 328 and north) takes 5 more, and the tree regrows as after a shake.
    [Fact]
    public void FruitTree_ShakesIntoTheBackpack_ThenRegrowsForItsRecoverTime()
    {
        using (var s = Session(0, new[] { 324, 325, 370, 416, 463, 464, 326, 327, 328, 374 }))
        {
            const string swipe = "drag 600 0 0.1";
            var shows = HostSession.Shows(s.Run("wait 0.5", "drag 100 0 0.84", "drag 0 -100 1.8", "drag 100 0 0.7", "show",
                "tap BtnAppleTree", "show", swipe, swipe, "show", swipe, swipe, swipe, "wait 2", "show",
                "drag -100 0 0.9", "drag 100 0 0.9", "show", "wait 60", "drag -100 0 0.9", "drag 100 0 0.9", "show",
                "drag 100 0 2.2", "drag 0 100 0.6", "tap BtnSell", "wait 60", "drag 0 -100 0.6", "drag -100 0 2.2", "show"));

            Assert.Contains("BtnAppleTree (button)", shows[0]);
            Assert.Contains("[TreeView]\n  slider (slider 1)", shows[1]);
            Assert.DoesNotContain("[MainView]", shows[1]);
            Assert.Contains("slider (slider 0.6)", shows[2]);
            Assert.DoesNotContain("[TreeView]", shows[3]);
            Assert.Contains("text: 5\n", shows[3]);
            Assert.Equal(10, s.Saved().BackpackItemMap[10015]);
            Assert.Equal("325", HostSession.Block(shows[4]));
            Assert.DoesNotContain("BtnAppleTree", shows[4]);
            Assert.Contains("BtnAppleTree (button)", shows[5]);
            Assert.Contains("BtnAppleTree (button)", shows[6]);
        }
    }

    // 17: 20 s after the start a pig stands on 460; after a trip to sea (level 10) it is back 20 s after the return:
    // walking into it opens the gift, the ad pays the gold shown (as ten coins of a tenth of it) and sends the pig away
    // (walking in again opens nothing). The chicken of 465 has an egg 270 s after it came (30 + 60 + 120 + 60 s), the
    // cattle of 467 milk 30 s later: walking through each takes it. Past the sell offer of 468, buying the pig block 469
    // brings its pig 20 s later.
    [Fact]
    public void Animals_ProduceForTheWalker_AndThePigGiftPaysItsGold()
    {
        using (var s = Session(0, new[] { 416, 463, 464, 465, House, 467, 468 }, d => d.Exp = 400))
        {
            var shows = HostSession.Shows(s.Run("wait 22", "tap BtnFish", "wait 3", "tap btnClose", "wait 22", "drag -100 50 0.6",
                "show", "tap BtnAD", "wait 1", "tap btnClose", "wait 2", "drag 100 0 0.6", "drag -100 0 0.8", "show",
                "drag 100 5 2.7", "wait 245", "drag 100 0 1", "show", "wait 30", "drag 100 0 1", "show",
                "drag 100 0 1", "wait 4", "tap BtnCommon", "drag 100 0 4", "wait 21", "drag -100 50 0.3", "show"));

            var offer = Regex.Match(shows[0], @"\[PiggyGiftDialog\]\n  BtnAD \(button\)\n  TextNum: X(\d+)");
            int gold = int.Parse(offer.Groups[1].Value);
            Assert.InRange(gold, 1000, 10000);
            Assert.DoesNotContain("[PiggyGiftDialog]", shows[1]);
            Assert.Equal("460", HostSession.Block(shows[1]));
            Assert.Contains("text: 1\n", shows[2]);
            Assert.Contains("text: 1\n  text: 1\n", shows[3]);
            Assert.Contains("[PiggyGiftDialog]", shows[4]);
            var saved = s.Saved();
            Assert.Equal(gold / 10 * 10f - 650, saved.GoldNum);
            Assert.Equal((1, 1), (saved.BackpackItemMap[10004], saved.BackpackItemMap[10005]));
        }
    }

    // 17: the pigs of 460 and 469 sent away in turn, 12 s apart: each comes back 300 s after its own gift closed.
    [Fact]
    public void TwoPigsSentAwayInTurn_EachComesBack()
    {
        using (var s = Session(0, new[] { 463, 464, 465, House, 467, 468, 469 }))
        {
            var shows = HostSession.Shows(s.Run("wait 22", "drag -100 50 0.6", "wait 4", "tap btnClose", "wait 1", "drag 100 -50 0.6",
                "drag 100 0 5.6", "drag 100 50 0.6", "show", "wait 4", "tap btnClose", "drag -100 -50 0.6", "drag -100 0 5.6", "wait 290",
                "drag -100 50 0.6", "show"));

            Assert.Contains("[PiggyGiftDialog]", shows[0]);
            Assert.Equal("469", HostSession.Block(shows[0]));
            Assert.Contains("[PiggyGiftDialog]", shows[1]);
            Assert.Equal("460", HostSession.Block(shows[1]));
        }
    }

    // 18: a second's walk east reaches 462 on foot and 463 on the tractor (x 1.5); BtnMount again gets off.
    [Fact]
    public void Vehicle_MountedThePlayerWalksFarther()
    {
        using (var s = Session(0, new[] { 415, 416, 463, 464, 465, House }, d =>
        {
            d.VehicleIdList.Add(1);
            d.VehicleId = 1;
        }))
        {
            var shows = HostSession.Shows(s.Run("wait 0.5", "show", "drag 100 0 1", "drag -100 0 1", "tap BtnMount", "drag 100 0 1",
                "show", "drag -100 0 1", "tap BtnMount", "drag 100 0 1", "show"));

            Assert.Contains("BtnMount (button)", shows[0]);
            Assert.Equal(new[] { "461", "463", "462" }, shows.Select(HostSession.Block));
        }
    }

    // 19: at 30 open plots BtnMap opens the map, its content centred on the player's column (1: -85 - 36); it scrolls by
    // drag while it stays within -1450..-85. Teleport button 1 (Transmit 240) lands on 286, button 0 (414) on 460, and
    // each closes it. Walking from 460 onto 414 opens the map too.
    [Fact]
    public void Map_OpensFromItsButtonOrATransmitBlock_ScrollsAndTeleports()
    {
        using (var s = Session(0, HostSession.Cheapest(28).Concat(new[] { 240, 286 }).ToArray()))
        {
            var output = s.Run("wait 0.5", "tap BtnMap", "show", "drag Content -200 0", "drag Content 300 0", "tap BtnTransmit1", "show",
                "tap BtnMap", "tap BtnTransmit0", "show", "drag 0 -100 0.45", "show");
            var shows = HostSession.Shows(output);

            Assert.Contains("dragged Content to (-321.0, 0.0, 0.0)\ndragged Content to (-321.0, 0.0, 0.0)\n", output);
            Assert.Contains("[MapView]\n  BtnTransmit0 (button)\n  BtnTransmit1 (button)", shows[0]);
            Assert.Equal(new[] { "461", "286", "460", "414" }, shows.Select(HostSession.Block));
            Assert.DoesNotContain("[MapView]", shows[1]);
            Assert.DoesNotContain("[MapView]", shows[2]);
            Assert.Contains("[MapView]", shows[3]);
        }
    }

    // 20: buying a plot in npcsayings brings the toast, typing its 3 s saying, then it goes. Buying 463 and then the
    // Market 464 while 463's saying types: the Market's replaces it, typed from blank, then the toast goes.
    [Fact]
    public void BuyingSayingsPlots_TypesTheSaying_ALaterOneReplacesIt_ThenTheToastGoes()
    {
        using (var s = Session(5000, new int[0]))
        {
            var shows = HostSession.Shows(s.Run("wait 0.5", "drag 100 0 1.2", "drag 100 0 1.2", "wait 1", "show", "wait 1", "show", "wait 3", "show"));

            const string saying = "集市开张啦，去卖菜吧！";
            var typed = shows.Take(2).Select(x => Regex.Match(x, @"\[ToastDialog\]\n  text: (.*)").Groups[1].Value)
                .ToArray();
            Assert.True(typed[0].Length > 0 && typed[1].Length > typed[0].Length, string.Join("|", typed));
            Assert.All(typed, t => Assert.StartsWith(t, saying));
            Assert.DoesNotContain("[ToastDialog]", shows[2]);
            Assert.Contains(464, s.Saved().BlockLockMap.Keys);
        }
    }
}
