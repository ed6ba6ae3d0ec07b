using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The shop jobs (JOBS.md §2.C 21-25): MainView's BtnShop with 38 plots open, ShopView's arrows page through vehicles,
// skins, diamonds, gold and weapons; rows are tapped as btnBuy#k (the k-th row of the page shown).
public class ShopJobTests
{
    private static string[] Open(params string[] page)
    {
        return new[] { "wait 0.5", "tap BtnShop" }.Concat(page).ToArray();
    }

    private static HostSession Session(float gold, float diamonds)
    {
        var data = HostSession.PastTutorial(gold, HostSession.Cheapest(38));
        data.DiamondNum = diamonds;
        return HostSession.Played(data);
    }

    // 21: row 3 costs 100 diamonds for 15000 gold, which arrives when the reward dialog closes; tapped again with 50
    // diamonds left, nothing is taken or given.
    [Fact]
    public void GoldShop_TradesDiamondsForGold_OnlyWhenTheyAreThere()
    {
        using (var s = Session(100, 150))
        {
            var output = s.Run(Open("tap BtnArrowLeft", "tap BtnArrowLeft", "tap btnBuy#3", "wait 1", "show", "tap btnClose",
                "wait 3", "tap btnBuy#3", "wait 1", "show"));

            Assert.Contains("[CommonRewardDialog]\n  btnClose (button)\n  TextNum: X15000", output);
            var last = output.Substring(output.LastIndexOf("[MainView]"));
            Assert.Contains("TextGold: 15.1K", last);
            Assert.Contains("TextDiamond: 50", last);
            Assert.DoesNotContain("CommonRewardDialog", last);
            Assert.Equal(50f, s.Saved().DiamondNum);
        }
    }

    // 22: row 2 asks 3 ads for 50 diamonds; each ad counts, the third gives them.
    [Fact]
    public void DiamondShop_CountsAdsAndGivesTheDiamondsAtThePrice()
    {
        using (var s = Session(100, 0))
        {
            var output = s.Run(Open("tap BtnArrowRight", "tap BtnArrowRight", "tap btnBuy#2", "wait 0.5", "show", "tap btnBuy#2",
                "wait 0.5", "tap btnBuy#2", "wait 0.5", "show"));

            var first = output.Substring(0, output.IndexOf("shown"));
            Assert.Contains("textDiamond: 50\n  textPrice: 1/3", first);
            Assert.Contains("TextDiamond: 0", first);
            var last = output.Substring(output.LastIndexOf("[MainView]"));
            Assert.Contains("textDiamond: 50\n  textPrice: 0/3", last);
            Assert.Contains("TextDiamond: 50", last);
            Assert.Contains("TextNum: X50", last);
        }
    }

    // 23: the 3000-gold skin is bought and worn; after a restart it is still the chosen one, and the default can be
    // chosen again, which closes the shop.
    [Fact]
    public void SkinShop_BuysForGold_AndTheChoiceHoldsAfterARestart()
    {
        using (var s = Session(3000, 0))
        {
            var bought = s.Run(Open("tap BtnArrowRight", "tap btnBuy#2", "wait 1", "show"));
            Assert.Contains("TextNum: X1", bought);
            Assert.Equal((1, 0f), (s.Saved().SkinId, s.Saved().GoldNum));

            var again = s.Run(Open("tap BtnArrowRight", "show", "tap btnBuy#1", "wait 1", "show"));
            Assert.Contains("textPrice: 选择\n  textName: 默认\n  btnBuy (button)\n  textPrice: 已选择\n  textName: 农夫", again);
            Assert.DoesNotContain("[ShopView]", again.Substring(again.LastIndexOf("tapped btnBuy#1")));
            Assert.Equal(0, s.Saved().SkinId);
        }
    }

    // 24: the motorbike asks 3 ads; the third unlocks and selects it, and BtnMount shows.
    [Fact]
    public void VehicleShop_UnlocksForAds_AndShowsTheMountButton()
    {
        using (var s = Session(100, 0))
        {
            var output = s.Run(Open("show", "tap btnBuy#2", "wait 0.5", "tap btnBuy#2", "wait 0.5", "tap btnBuy#2", "wait 0.5", "show"));

            Assert.DoesNotContain("BtnMount", output.Substring(0, output.IndexOf("shown")));
            var last = output.Substring(output.LastIndexOf("[MainView]"));
            Assert.Contains("BtnMount (button)", last);
            Assert.Contains("TextNum: X1", last);
            Assert.Equal(2, s.Saved().VehicleId);
            Assert.Equal(new[] { 2 }, s.Saved().VehicleIdList);
        }
    }

    // 25: the 50-diamond shovel is bought and becomes the chosen weapon (the page built anew through the toggles).
    [Fact]
    public void WeaponShop_BuysForDiamonds_AndSelectsIt()
    {
        using (var s = Session(100, 50))
        {
            var output = s.Run(Open("tap BtnArrowLeft", "tap btnBuy#2", "wait 1", "show", "tap btnClose", "tap ToggleVehicle",
                "tap ToggleWeapon", "show"));

            Assert.Contains("TextNum: X1", output);
            Assert.Contains("textPrice: 选择\n  textName: 木棍\n  btnBuy (button)\n  textPrice: 已选择\n  textName: 铲子", output);
            Assert.Equal((1, 0f), (s.Saved().WeaponId, s.Saved().DiamondNum));
        }
    }

    // The refusals: too little gold for a skin, too few diamonds for a weapon show their tip and give nothing.
    [Fact]
    public void Shops_RefuseWhatTheMoneyDoesNotCover()
    {
        using (var s = Session(2999, 49))
        {
            var output = s.Run(Open("tap BtnArrowRight", "tap btnBuy#2", "wait 1", "show", "tap BtnArrowLeft", "tap BtnArrowLeft",
                "tap btnBuy#2", "wait 1", "show"));

            var shows = output.Split("shown");
            Assert.Contains("textContent: 金币不足!", shows[0]);
            Assert.Contains("textContent: 钻石不足!", shows[1]);
            Assert.DoesNotContain("CommonRewardDialog", output);
            var saved = s.Saved();
            Assert.Equal((2999f, 49f, 0, 0), (saved.GoldNum, saved.DiamondNum, saved.SkinId, saved.WeaponId));
        }
    }

    // What a shop gives is put on the player: each shop item unlocks then selects (GetSkin, GetVehicle, GetWeapon), and the player
    // wears the skin, mounts the vehicle under Tractor and hangs the weapon on HarvestProp (also the first weapon
    // bought, while the default one is still held).
    [Fact]
    public void WhatTheShopsGive_IsPutOnThePlayer()
    {
        EngineHost.Reset();
        var dataPath = Application.dataPath;
        Application.dataPath = HostSession.Assets;
        try
        {
            Singleton<AutoConfig>.Instance.InitConfig();
            HostSession.SwapSingleton(typeof(Singleton<StorageMgr>), null);
            SkinMgr.Instance.InitData();
            VehicleMgr.Instance.InitData();
            WeaponMgr.Instance.InitData();
            var player = UnityEngine.Object.Instantiate(AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabPlayer, "ScenePlayer")).transform;
            EngineHost.RunFrame();

            SkinMgr.Instance.UnlockSkin(1);
            SkinMgr.Instance.SelectSkin(1);
            VehicleMgr.Instance.UnlockVehicle(1);
            VehicleMgr.Instance.SelectVehicle(1);
            WeaponMgr.Instance.UnlockWeapon(1);
            WeaponMgr.Instance.SelectWeapon(1);
            EngineHost.RunFrame();

            Func<string, string[]> children = n => Enumerable.Range(0, player.Find(n).childCount).Select(i => player.Find(n).GetChild(i).name).ToArray();
            Assert.Equal("Skin1", player.Find("MainRole").GetComponent<SkinnedMeshRenderer>().material.name);
            Assert.Equal(new[] { "Tractor(Clone)" }, children("Tractor"));
            Assert.Equal(new[] { "Weapon1(Clone)" }, children("HarvestProp"));
        }
        finally
        {
            EngineHost.Reset();
            Application.dataPath = dataPath;
        }
    }
}
