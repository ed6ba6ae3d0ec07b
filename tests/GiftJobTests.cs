using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The gift jobs (issue 16): daily sign-in, piggy bank, magic gift, blind boxes, the one-click ad helpers, offline earnings
// and the ads' side effects, each through the host's built program from a saved game; then the rules the code checks.
// The player spawns at (4, 48); cell (col, row) spans col*5 ± 2.5, row*5 ± 2.5; a dialog that opens stops the walk.
public class GiftJobTests : IDisposable
{
    private const string Alert = "今天已经签到过了,记得明天再来哦！";

    /// <summary>The texts of the objects of that name in one show, in order.</summary>
    private static string[] Texts(string show, string name)
    {
        return Regex.Matches(show, "^  " + name + ": (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
    }

    /// <summary>The number of a reward dialog's "TextNum: X{n}".</summary>
    private static int Reward(string show)
    {
        return int.Parse(Regex.Match(show, @"TextNum: X(\d+)\n").Groups[1].Value);
    }

    /// <summary>Changes the saved PlayerPrefs ({"ints":{...},"strings":{...}}) between runs.</summary>
    private static void EditPrefs(HostSession session, Action<JsonObject, JsonObject> edit)
    {
        var root = JsonNode.Parse(File.ReadAllText(session.PrefsPath)).AsObject();
        edit(root["ints"].AsObject(), root["strings"].AsObject());
        File.WriteAllText(session.PrefsPath, root.ToJsonString());
    }

    /// <summary>Moves the last sign-in to yesterday, as a game signed yesterday has it (the game writes DateTime.Now.ToString()).</summary>
    private static void SignedYesterday(HostSession session)
    {
        EditPrefs(session, (ints, strings) =>
            strings[DailySignMgr.CURRENT_DAY_SIGN] = DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Marks sign-in days as signed or not in the saved sign-in list.</summary>
    private static void MarkSigned(HostSession session, bool signed, params string[] days)
    {
        EditPrefs(session, (ints, strings) =>
        {
            var signs = JsonNode.Parse(strings[DailySignMgr.DAILY_SIGN].GetValue<string>());
            foreach (var day in days)
            {
                signs[day]["sign"] = signed;
            }
            strings[DailySignMgr.DAILY_SIGN] = signs.ToJsonString();
        });
    }

    /// <summary>The saved amount of a sign-in day.</summary>
    private static int DayNum(HostSession session, int day)
    {
        return JsonNode.Parse(session.Prefs()[DailySignMgr.DAILY_SIGN].GetString())[day.ToString()]["num"].GetValue<int>();
    }

    private static int[] AdPlacements(GameServer.Server server)
    {
        return server.AdRewards.Select(b => JsonDocument.Parse(b).RootElement.GetProperty("adPos").GetInt32()).ToArray();
    }

    [Fact]
    public void DailySign_OpensAtThe49thPlot_AdPaysTwiceFreeOnce_DaysThreeAndSevenGiveWhatIsNotOwnedElseGold_NextDayOffersTheNext()
    {
        // 48 open plots (the 3 free ones and the 46 cheapest but 463) and 463's 100 gold; its blind box already opened.
        var data = HostSession.PastTutorial(100, HostSession.Cheapest(46).Where(c => c != 463).ToArray());
        data.BlinkBoxReward[3] = 1;
        data.SkinIdList = new List<int> { 0, 1 };
        data.VehicleIdList = new List<int> { 1 };
        using (var session = HostSession.Played(data))
        {
            // Walking onto 463 buys the 49th plot: the button shows and the dialog opens.
            var shows = HostSession.Shows(session.Run("wait 0.5", "drag 100 0 1.2", "wait 1", "show"));
            Assert.Contains("BtnSign (button", shows[0]);
            Assert.Contains("[DailySignDialog]", shows[0]);

            // Day 1, every plot up to 1200 bought: today's gold is 70-90 % of the cheapest left (1500). It shows, later
            // days are hidden; the ad pays twice the day's amount; then only "claimed", and day 2 shows its preview.
            data.GoldNum = 0;
            HostSession.Buy(data, HostSession.Cheapest(51));
            session.Save(data, StorageMgr.STORYPLAYEND, StorageMgr.FIRST_COMPLETE);
            shows = HostSession.Shows(session.Run("wait 0.5", "tap BtnSign", "show", "tap BtnDoubleReward", "wait 0.2", "show",
                "tap btnClose", "wait 3", "tap BtnSign", "wait 3.5", "show"));
            var days = Texts(shows[0], "textNum");
            Assert.Equal("金币X" + MathUtils.GetShowNum(DayNum(session, 1)), days[0]);
            Assert.Equal(new[] { "金币X???", "皮肤", "钻石X???", "金币X???", "钻石X???", "盲盒X???" }, days.Skip(1));
            int first = Reward(shows[1]);
            Assert.InRange(DayNum(session, 1), 1050, 1350);
            Assert.Equal(2 * DayNum(session, 1), first);
            Assert.Contains("HasReward (button, off)", shows[2]);
            Assert.Matches(@"^最低X", Texts(shows[2], "textNum")[0]);
            Assert.DoesNotContain("BtnDoubleReward", shows[2]);
            Assert.DoesNotContain("BtnNormalReward", shows[2]);
            Assert.Equal(first / 10 * 10, session.Saved().GoldNum);

            // Day 2: offered the day after, its tile showing its amount; the free button (after 3 s) pays it once.
            SignedYesterday(session);
            shows = HostSession.Shows(session.Run("wait 0.5", "tap BtnSign", "wait 3.5", "show", "tap BtnNormalReward", "wait 0.2", "show",
                "tap btnClose", "wait 3"));
            Assert.Contains("BtnDoubleReward (button)", shows[0]);
            int second = Reward(shows[1]);
            Assert.Equal("金币X" + MathUtils.GetShowNum(second), Texts(shows[0], "textNum")[0]);
            Assert.Equal(DayNum(session, 2), second);
            Assert.Equal(first / 10 * 10 + second / 10 * 10, session.Saved().GoldNum);

            // Day 3: only the ad button; it gives the first skin not owned.
            SignedYesterday(session);
            shows = HostSession.Shows(session.Run("wait 0.5", "tap BtnSign", "wait 3.5", "show", "tap QuickReward", "wait 0.2", "show", "tap btnClose"));
            Assert.Contains("QuickReward (button)", shows[0]);
            Assert.DoesNotContain("BtnNormalReward", shows[0]);
            Assert.Equal(1, Reward(shows[1]));
            Assert.Equal(new[] { 0, 1, 2 }, session.Saved().SkinIdList);

            // Day 7 (days 4 to 6 taken): the vehicle not owned, and the dialog closes as after every claim.
            MarkSigned(session, true, "4", "5", "6");
            SignedYesterday(session);
            shows = HostSession.Shows(session.Run("wait 0.5", "tap BtnSign", "tap QuickReward", "wait 0.2", "show", "tap btnClose", "wait 3"));
            Assert.Contains("[CommonRewardDialog]", shows[0]);
            Assert.Equal(1, Reward(shows[0]));
            Assert.DoesNotContain("[DailySignDialog]", shows[0]);
            Assert.Equal(new[] { 1, 2 }, session.Saved().VehicleIdList);

            // Day 7 again: every vehicle is owned now, so it pays its gold instead.
            MarkSigned(session, false, "7");
            SignedYesterday(session);
            float gold = session.Saved().GoldNum;
            shows = HostSession.Shows(session.Run("wait 0.5", "tap BtnSign", "show", "tap QuickReward", "wait 0.2", "show", "tap btnClose", "wait 3"));
            Assert.Matches(@"^盲盒X", Texts(shows[0], "textNum").Last());
            int seventh = Reward(shows[1]);
            Assert.Equal(DayNum(session, 7), seventh);
            Assert.Equal(gold + seventh / 10 * 10, session.Saved().GoldNum);
            Assert.Equal(new[] { 1, 2 }, session.Saved().VehicleIdList);
        }
    }

    // Each reward's coin pays what it carried, though the next reward rents it again before its icon lands.
    [Fact]
    public void TwoGoldRewardsASecondApart_BothReachTheWallet()
    {
        using (var session = HostSession.Played(HostSession.PastTutorial(0, HostSession.Cheapest(49))))
        {
            var shows = HostSession.Shows(session.Run("wait 0.5", "tap BtnMagicGift", "tap BtnAD", "wait 0.2", "show", "tap btnClose", "wait 1",
                "tap BtnSign", "tap BtnDoubleReward", "wait 0.2", "show", "tap btnClose", "wait 8"));
            Assert.Equal(Reward(shows[0]) / 10 * 10 + Reward(shows[1]) / 10 * 10, session.Saved().GoldNum);
        }
    }

    [Fact]
    public void PiggyBank_AdGivesTenDiamondsThroughTheRewardDialog_ThenTheCooldownCounts()
    {
        using (var session = HostSession.Played(HostSession.PastTutorial(0, HostSession.Cheapest(33))))
        {
            var shows = HostSession.Shows(session.Run("wait 0.5", "tap BtnPiggyBank", "show", "tap btnBuy", "wait 0.2", "show", "tap btnClose", "wait 2", "show"));
            Assert.Contains("[PiggyBankDialog]", shows[0]);
            Assert.DoesNotContain("TextPiggyBankCD", shows[0]);
            Assert.Contains("[CommonRewardDialog]", shows[1]);
            Assert.Equal(10, Reward(shows[1]));
            Assert.Contains("TextDiamond: 10\n", shows[1]);
            Assert.Contains("TextPiggyBankCD: 02:00", shows[1]);
            Assert.Contains("TextPiggyBankCD: 01:58", shows[2]);
            Assert.Equal(10f, session.Saved().DiamondNum);
        }
    }

    [Fact]
    public void MagicGift_AdGivesTheGoldShown_ThenTheButtonIsOffWhileTheCooldownCounts()
    {
        using (var session = HostSession.Played(HostSession.PastTutorial(0, HostSession.Cheapest(31))))
        {
            var shows = HostSession.Shows(session.Run("wait 0.5", "tap BtnMagicGift", "show", "tap BtnAD", "wait 0.2", "show", "tap btnClose", "wait 2",
                "tap BtnMagicGift", "wait 1", "show", "tap BtnAD", "wait 0.2", "show", "wait 120", "show"));
            int gold = Reward(shows[1]);
            Assert.Contains("  TextNum: X" + MathUtils.GetShowNum(gold) + "\n", shows[0]);
            Assert.Contains("BtnAD (button)", shows[0]);
            Assert.Contains("[MagicGiftDialog]", shows[2]);
            Assert.Contains("BtnAD (button, off)", shows[2]);
            Assert.Matches(@"\[MagicGiftDialog\](.|\n)*TextGiftCD: 01:5\d", shows[2]);
            Assert.DoesNotContain("[CommonRewardDialog]", shows[3]);
            Assert.Contains("TextGiftCD: 领取奖励", shows[4]);
            Assert.Contains("BtnAD (button)", shows[4]);
            Assert.Equal(gold / 10 * 10, session.Saved().GoldNum);
        }
    }

    [Fact]
    public void BlindBoxes_OpenWhenWalkedInto_AndGiveWhatTheyShow()
    {
        // Boxes: gold 463, vehicle 369, weapon 323, strength 372, plant 329, skin 376; walls stop the player at the
        // cells not bought, so the way between them is bought.
        using (var session = HostSession.Played(HostSession.PastTutorial(0, 463, 415, 369, 323, 370, 371, 372, 326, 327, 328, 329, 330, 376)))
        {
            var shows = HostSession.Shows(session.Run("wait 0.5",
                "drag 100 0 2", "show", "tap BtnMultiReward", "wait 3",
                "drag -100 0 1", "drag 0 -100 2", "show", "tap BtnRward", "wait 0.5",
                "drag 0 -100 1", "show", "tap BtnRward", "wait 0.5",
                "drag 0 100 0.21", "drag 100 0 2", "show", "tap BtnRward", "wait 3", "show",
                "drag 100 0 0.25", "drag 0 -100 0.5", "drag 100 0 2", "wait 2", "show", "tap BtnCommonReward", "wait 1",
                "drag 100 0 0.73", "drag 0 100 1", "show", "tap BtnRward", "wait 1"));
            // The gold and plant boxes are free the first time: their free claim stands beside the double one.
            const string FreeOrDouble = "BtnRward (button)\n  BtnMultiReward";
            foreach (var (show, button, num) in new[] { (0, FreeOrDouble, 300), (1, "BtnRward", 1), (2, "BtnRward", 1),
                         (3, "BtnRward", 1), (5, FreeOrDouble, 5), (6, "BtnRward", 1) })
            {
                Assert.Contains("[BlinkBoxRewardDialog]\n  " + button + " (button)", shows[show]);
                Assert.Equal(num, Reward(shows[show]));
            }
            Assert.Contains("TextGold: 600\n", shows[1]);
            Assert.Contains("TextEnhanceTime: 02:5", shows[4]);
            Assert.Contains("BtnCommonReward (button)", shows[5]);
            var saved = session.Saved();
            Assert.Equal(new[] { 1 }, saved.VehicleIdList);
            Assert.Equal(1, saved.VehicleId);
            Assert.Equal(1, saved.WeaponId);
            Assert.Equal(1, saved.SkinId);
            Assert.Equal(5, saved.BackpackItemMap[10001]);
            Assert.Equal(600f, saved.GoldNum);
            Assert.Equal(new[] { 3, 17, 19, 20, 21, 23 }, saved.BlinkBoxReward.Keys.OrderBy(k => k));
        }
    }

    [Fact]
    public void DiamondBlindBox_TheAdDoublesTheDiamondsShown()
    {
        // The diamond box on 423, reached along row 10 (the pig's 469 at its end); 463's gold box already opened.
        var data = HostSession.PastTutorial(0, 462, 463, 464, 465, 466, 467, 468, 469, 423);
        data.BlinkBoxReward[3] = 1;
        using (var session = HostSession.Played(data))
        {
            var shows = HostSession.Shows(session.Run("wait 0.5", "drag 100 0 6.5", "drag 0 -100 0.8", "show", "tap BtnMultiReward", "wait 1", "show"));
            Assert.Contains("[BlinkBoxRewardDialog]\n  BtnMultiReward (button)", shows[0]);
            Assert.Equal(10, Reward(shows[0]));
            Assert.Contains("TextDiamond: 20\n", shows[1]);
            Assert.Equal(20f, session.Saved().DiamondNum);
        }
    }

    [Fact]
    public void BlindBox_AlreadyOpenedOnItsBlockOrItsRewardOwned_OpensNothing()
    {
        var data = HostSession.PastTutorial(0, 415, 369, 463);
        data.BlinkBoxReward[3] = 1;
        data.VehicleIdList.Add(1);
        using (var session = HostSession.Played(data))
        {
            var shows = HostSession.Shows(session.Run("wait 0.5", "drag 0 -100 1.13", "show", "drag 0 100 1.13", "drag 100 0 1.55", "show"));
            Assert.Contains("world: MainScene, block 369", shows[0]);
            Assert.Contains("world: MainScene, block 463", shows[1]);
            Assert.DoesNotContain("[BlinkBoxRewardDialog]", shows[0] + shows[1]);
            // The owned vehicle's box is still counted as met on its block.
            Assert.Equal(new Dictionary<int, int> { [3] = 1, [17] = 3 }, session.Saved().BlinkBoxReward);
        }
    }

    [Fact]
    public void OneClickHelpers_AdHarvestsFieldsCollectsWarehousesShakesTreesAndSells_CommonDeclines()
    {
        // AD blocks: fields 418, warehouses 419, trees 374 (the apple tree 325), sell 468; the way between them is bought.
        var data = HostSession.PastTutorial(0, 416, 417, 418, 419, 420, 421, 422, 374, 468, 325);
        data.WarehouseMap[466] = new WarehouseInfo { _index = 466, _itemInfoMap = { [10002] = new ItemInfo(10002, 7) } };
        using (var session = HostSession.Played(data))
        {
            var shows = HostSession.Shows(session.Run("wait 0.5",
                // grow the corn of 462: sow, water, water, standing at its centre; 2 units south, pick 12 of its 16 plots
                "drag 100 0 0.83", "drag 0 100 0.27", "tap BtnPlant", "wait 6", "tap BtnPlant", "wait 6", "tap BtnPlant", "wait 6",
                "drag 0 -100 0.27", "tap BtnPlant", "drag 0 -100 0.43", "drag 100 0 2", "show", "tap BtnSell", "wait 0.5", "show",
                // back at its centre the harvested field sows, and watering its sprouts starts the next stage
                "drag -100 0 1", "drag 0 100 0.7", "tap BtnPlant", "wait 6", "tap BtnPlant", "wait 1", "show",
                "drag 0 -100 0.7", "drag 100 0 1", "tap BtnSell", "wait 0.5",
                "drag 100 0 2", "wait 4", "tap BtnCommon", "show", "drag -100 0 0.1", "drag 100 0 1", "tap BtnSell", "wait 0.5", "show",
                "drag 100 0 1.1", "drag 0 -100 1", "tap BtnSell", "wait 0.5", "show",
                "drag 0 100 0.3", "drag 100 0 1.41", "drag 0 100 2", "show", "tap BtnSell", "wait 3"));
            Assert.Contains("[OneClickSellDialog]\n  BtnSell (button)", shows[0]);
            int picked = int.Parse(Assert.Single(Texts(shows[0], "text")));
            int corn = int.Parse(Assert.Single(Texts(shows[1], "text")));
            // Only the 4 plots left ripe pay, 1 to 3 each.
            Assert.InRange(corn - picked, 4, 12);
            Assert.Contains("text: 00:04", shows[2]);
            Assert.DoesNotContain("[OneClickSellDialog]", shows[3]);
            Assert.Equal(new[] { corn.ToString() }, Texts(shows[3], "text"));
            Assert.Equal(new[] { corn.ToString(), "7" }, Texts(shows[4], "text"));
            Assert.Equal(new[] { corn.ToString(), "7", "5" }, Texts(shows[5], "text"));
            Assert.Contains("[OneClickSellDialog]", shows[6]);
            var saved = session.Saved();
            Assert.Empty(saved.BackpackItemMap);
            Assert.Equal(0, saved.WarehouseMap[466]._itemInfoMap[10002]._itemNum);
            // MainView pays the sale in 10 to 19 coins of equal floor shares.
            int total = corn * 10 + 7 * 15 + 5 * 20;
            Assert.Contains(Enumerable.Range(10, 10), k => saved.GoldNum == total / k * k);
        }
    }

    [Fact]
    public void SellHelper_WithAnEmptyBackpack_OpensNothing()
    {
        var data = HostSession.PastTutorial(0, 463, 464, 465, 466, 467, 468);
        data.BlinkBoxReward[3] = 1;
        using (var session = HostSession.Played(data))
        {
            var shows = HostSession.Shows(session.Run("wait 0.5", "drag 100 0 5.1", "show"));
            Assert.Contains("world: MainScene, block 468", shows[0]);
            Assert.DoesNotContain("[OneClickSellDialog]", shows[0]);
        }
    }

    [Fact]
    public void OfflineEarnings_PayEachWorkersWarehouseHalfACropASecondAway()
    {
        var data = HostSession.PastTutorial(0, 466);
        data.FarmerMap[0] = new sFarmerInfo { _id = 0, _warehouseId = 466, _blockIndex = 462 };
        data.WarehouseMap[466] = new WarehouseInfo { _index = 466, _itemInfoMap = { [10001] = new ItemInfo(10001, 3) } };
        data.LastOfflineTime = TimeUtils.Now - 125 * 1000;
        using (var session = HostSession.Played(data))
        {
            long start = TimeUtils.Now;
            session.Run("wait 0.5");
            var saved = session.Saved();
            // 125 s away (and the start's own second or two) at OfflineMgr's ratio 0.5: floor(125 x 0.5) = 62 more corn.
            int away = (int)(TimeUtils.Now - data.LastOfflineTime) / 1000;
            Assert.InRange(saved.WarehouseMap[466]._itemInfoMap[10001]._itemNum, 3 + 62, 3 + away / 2);
            Assert.Single(saved.FarmerMap);
            Assert.InRange(saved.LastOfflineTime, start, TimeUtils.Now);
        }
    }

    [Fact]
    public void Ads_ReportTheirPlacementToTheServer_AndAnIntersAdRewardShowsAnInterstitialWhenItCloses()
    {
        using (var server = new GameServer.Server())
        using (var session = HostSession.Played(HostSession.PastTutorial(0, HostSession.Cheapest(49))))
        {
            session.Env["FARM_SERVER_URL"] = server.Start();
            // The piggy bank's reward dialog carries no flag; the sign-in's does, and is left open.
            session.Run("wait 0.5", "tap BtnPiggyBank", "tap btnBuy", "wait 0.2", "tap btnClose", "wait 1",
                "tap BtnSign", "tap BtnDoubleReward", "wait 0.5");
            Assert.DoesNotContain("Ads: interstitial shown", session.Log);
            Assert.Equal(new[] { 1004, 1015 }, AdPlacements(server));

            SignedYesterday(session);
            session.Run("wait 0.5", "tap BtnSign", "tap BtnDoubleReward", "wait 0.2", "tap btnClose", "wait 0.5");
            Assert.Single(Regex.Matches(session.Log, "Ads: interstitial shown"));
            Assert.Equal(new[] { 1004, 1015, 1015 }, AdPlacements(server));
        }
    }

    // ---- in process: the sign-in dialog's own check ----

    private readonly string _prefs = Path.Combine(Path.GetTempPath(), "farm-gift-" + Guid.NewGuid().ToString("N") + ".json");
    private readonly string _dataPath = Application.dataPath;

    public void Dispose()
    {
        Singleton<UIManager>.Instance.CloseAllLayer();
        EngineHost.Reset();
        Application.dataPath = _dataPath;
        File.Delete(_prefs);
    }

    [Fact]
    public void SigningTwiceTheSameDay_ShowsTheAlertAndGivesNothing()
    {
        EngineHost.Reset();
        Application.dataPath = HostSession.Assets;
        PlayerPrefs.FilePath = _prefs;
        Singleton<AutoConfig>.Instance.InitConfig();
        EngineHost.CreateRoot("UICanvas UICanvas");
        var rewards = new List<object[]>();
        var bound = Singleton<MEvent.EventSystem>.Instance.Bind(eEventType.ShowRewardDialog, a => rewards.Add(a));
        try
        {
            var signs = Singleton<DailySignMgr>.Instance;
            signs.InitData();
            Assert.Equal(1, signs.SignDay().day);
            var dialog = Singleton<UIManager>.Instance.ShowLayer<DailySignDialog>(eUIType.DailySignDialog);
            EngineHost.RunFrame();
            foreach (var name in new[] { "BtnNormalReward", "BtnDoubleReward" })
            {
                dialog.transform.Find(name).GetComponent<Button>().onClick.Invoke();
                EngineHost.RunFrame();
                Assert.True(Singleton<UIManager>.Instance.GetSingletonUi(eUIType.CommonAlertDialog, out CommonAlertDialog alert));
                Assert.Contains(alert.GetComponentsInChildren<Text>(), t => t.text == Alert);
                alert.Close();
                EngineHost.RunFrame();
            }
            Assert.Equal(1, signs.GetCurrentDay());
            Assert.False(signs.getDaliySigns()[2].sign);
            Assert.Empty(rewards);
            Assert.Equal(0, Ads.AdNetwork.VideosShown);
        }
        finally
        {
            Singleton<MEvent.EventSystem>.Instance.UnBind(bound);
        }
    }
}
