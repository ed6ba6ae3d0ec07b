/*
 * MoneyMgr and StorageMgr are driven directly against one hand-built warehouse row, with capacity
 * 100, 50 more per level and two upgrade prices. The tests check gold, backpack and warehouse
 * rules and the events those rules fire. PlayerPrefs points at a temporary file unique to each
 * test instance. Restart drops the save managers and reloads them from that file, so the save
 * tests compare state after a simulated new process. Dispose unbinds the handlers, stops the
 * SaveData timer and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MEvent;
using UnityEngine;
using Xunit;

// The game's money and save rules: MoneyMgr (gold, backpack, warehouses) and StorageMgr (sData saved and read back).
public class EconomyTests : IDisposable
{
    private const int House = 466;
    private const int Corn = 10001;
    private const int Tomato = 10002;

    /// <summary>
    /// A Guid in the file name keeps one test's saves from being read by another.
    /// </summary>
    private readonly string _prefs = Path.Combine(Path.GetTempPath(), "farm-economy-" + Guid.NewGuid().ToString("N") + ".json");
    private readonly List<(eEventType type, object[] args)> _fired = new List<(eEventType, object[])>();
    private readonly List<EventObject> _bound = new List<EventObject>();

    /// <summary>
    /// The singleton is read on each access rather than cached, because Restart replaces the
    /// MoneyMgr instance. A stored reference would keep pointing at the discarded manager.
    /// </summary>
    private static MoneyMgr Money => Singleton<MoneyMgr>.Instance;

    public EconomyTests()
    {
        var config = Singleton<AutoConfig>.Instance;
        // Capacity here is per crop: level 0 holds 100 of each, level 1 holds 150, level 2 holds
        // 200. The two upgradeGold entries allow exactly two upgrades. Only corn and tomato are
        // listed in storageInfos, so other item ids are refused.
        config.o_config_warehouse_map = new Dictionary<int, AutoConfig.o_config_warehouse>
        {
            [House] = new AutoConfig.o_config_warehouse
            {
                id = House, capacity = 100, upgradeCapacity = 50, upgradeGold = new List<string> { "1000", "2000" },
                npcInfo = new AutoConfig.sNpcInfo[0],
                storageInfos = new[] { new AutoConfig.sWarehouseStorage(Corn, AutoConfig.eItemType.Corn), new AutoConfig.sWarehouseStorage(Tomato, AutoConfig.eItemType.Tomato) },
            },
        };
        config.o_config_dailyReward_map = new Dictionary<int, AutoConfig.o_config_dailyReward>
        {
            [1] = new AutoConfig.o_config_dailyReward { id = 1, day = 1, name = "gold" },
        };
        // The path is set before Restart, so the first load reads the new, empty temporary file.
        PlayerPrefs.FilePath = _prefs;
        Restart();
        foreach (eEventType type in new[] { eEventType.ItemChange, eEventType.ConsumeGold, eEventType.CreateWarehouse,
                     eEventType.ResetWarehouseResource, eEventType.WarehouseItemGivePlayer })
        {
            // Each iteration gets its own foreach variable, so every handler records the event
            // type it was bound for.
            _bound.Add(Singleton<EventSystem>.Instance.Bind(type, a => _fired.Add((type, a))));
        }
    }

    public void Dispose()
    {
        _bound.ForEach(Singleton<EventSystem>.Instance.UnBind);
        // This stops the SaveData timer owned by this StorageMgr instance so it does not keep
        // firing after the test.
        Singleton<TimerManager>.Instance.Kill(eTimerName.SaveData, Singleton<StorageMgr>.Instance);
        File.Delete(_prefs);
    }

    /// <summary>A new process: the save managers are made anew, PlayerPrefs is read again from its file, then LogicManager's start order.</summary>
    private static void Restart()
    {
        foreach (Type t in new[] { typeof(Singleton<StorageMgr>), typeof(Singleton<MoneyMgr>) })
        {
            // Clearing the singleton makes the next Instance access construct a new manager.
            HostSession.SwapSingleton(t, null);
        }
        // Assigning the same path is what makes PlayerPrefs read its file again. TimerManager
        // starts before StorageMgr, so StorageMgr's start runs with timers already available.
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        Singleton<TimerManager>.Instance.OnStart();
        Singleton<StorageMgr>.Instance.OnStart();
    }

    [Fact]
    public void Consume_MoreThanHeld_ReturnsFalseAndChangesNothing()
    {
        Money.AddGold(100);
        Money.AddDiamond(5);
        // Consuming more than is held fails for both gold and diamonds. The exact balance then
        // succeeds, and spending 100 of 100 leaves 0.
        Assert.False(Money.ConsumeGold(150));
        Assert.False(Money.ConsumeDiamond(6));
        Assert.Equal(100f, Money.GetGold());
        Assert.Equal(5f, Money.GetDiamond());
        Assert.DoesNotContain(_fired, f => f.type == eEventType.ConsumeGold);
        Assert.True(Money.ConsumeGold(100));
        Assert.Equal(0f, Money.GetGold());
    }

    // An unlock block pays a remainder below 1 too (4 then 1 of 4.5) and, bought, fires AddBlock once, whatever ticks follow.
    [Fact]
    public void UnlockBlock_PaysTheRemainderBelowOne_AndOpensOnce()
    {
        int opened = 0;
        _bound.Add(Singleton<EventSystem>.Instance.Bind(eEventType.AddBlock, a => opened++));
        PlayerPrefs.SetInt("sound", 1);
        var block = EngineHost.CreateRoot("UnlockBlock UnlockBlock").GetComponent<UnlockBlock>();
        block.SetInitTextNum(4.5f);
        block.SetReduceFlag(true);
        Money.AddGold(10);
        EngineHost.RunSeconds(0.2f);
        UnityEngine.Object.Destroy(block.gameObject);
        // Gold goes from 10 to 5 for the 4.5 price, and AddBlock fires exactly once.
        Assert.Equal((5f, 1), (Money.GetGold(), opened));
    }

    [Fact]
    public void Selling_RemovesTheStockWithoutANegativeItemChange()
    {
        Money.AddItem(Corn, 5);
        // ItemChange carries the item id first and the change in count second.
        Assert.Contains(_fired, f => f.type == eEventType.ItemChange && (int)f.args[0] == Corn && (int)f.args[1] == 5);
        Assert.True(Money.GetSellItemInfo(Corn, out ItemInfo item));
        Assert.Equal(5, item._itemNum);
        Money.SellItemInfo(item);
        Assert.Equal(0, Money.GetItemNum(Corn));
        Assert.Empty(Money.GetBackpackItem());
        Assert.False(Money.GetSellItemInfo(Corn, out _));
        Assert.DoesNotContain(_fired, f => f.type == eEventType.ItemChange && (int)f.args[1] < 0);
    }

    [Fact]
    public void Warehouse_RefusesWhatDoesNotFit_AndItsLevelRaisesTheCapacity()
    {
        Money.CreateWarehouse(House);
        // Creating the same warehouse twice still leaves one opened warehouse.
        Money.CreateWarehouse(House);
        Assert.Single(Money.GetOpenedWareHouse());
        Assert.Empty(Money.GetUnAllWarehouse());
        Assert.Equal(1, (int)_fired.FindLast(f => f.type == eEventType.CreateWarehouse).args[0]);

        Assert.Equal(100, Money.GetWarehouseCapacity(House));
        // 80 corn fits, and the next 30 are accepted only up to the limit, so 100 are stored. Once
        // at 100 the add returns false, and an item outside storageInfos is refused outright.
        Assert.True(Money.AddWarehouseItemInfo(House, Corn, 80));
        Assert.True(Money.AddWarehouseItemInfo(House, Corn, 30));
        Assert.False(Money.AddWarehouseItemInfo(House, Corn, 1));
        Assert.False(Money.AddWarehouseItemInfo(House, 99999, 1));
        Money.GetWarehouseInfo(House, out WarehouseInfo info);
        Assert.Equal(100, info._itemInfoMap[Corn]._itemNum);
        Assert.True(Money.CheckWarehouseFull(House, Corn));
        // Tomato is not full while corn is, since each crop counts against its own capacity.
        Assert.False(Money.CheckWarehouseFull(House, Tomato));

        Assert.True(Money.OnWarehouseUpgrade(House));
        Assert.Equal(150, Money.GetWarehouseCapacity(House));
        Assert.False(Money.CheckWarehouseFull(House, Corn));
        // After the first upgrade 100 + 50 corn reaches the new 150. A second upgrade succeeds and
        // a third is refused because upgradeGold has two entries.
        Assert.True(Money.AddWarehouseItemInfo(House, Corn, 50));
        Assert.Equal(150, Money.GetWarehouseCurrentCapacity(House));
        Assert.True(Money.OnWarehouseUpgrade(House));
        Assert.False(Money.OnWarehouseUpgrade(House));
    }

    [Fact]
    public void CollectingAWarehouse_MovesItsStockIntoTheBackpack()
    {
        Money.CreateWarehouse(House);
        Money.AddItem(Corn, 2);
        Money.AddWarehouseItemInfo(House, Corn, 40);
        Money.AddWarehouseItemInfo(House, Tomato, 10);
        Money.GetWarehouseResource(House);
        // Collection adds to the backpack count: 2 held plus 40 stored gives 42, and the warehouse
        // is left at 0.
        Assert.Equal(42, Money.GetItemNum(Corn));
        Assert.Equal(10, Money.GetItemNum(Tomato));
        Assert.Equal(0, Money.GetWarehouseCurrentCapacity(House));
        Assert.Contains(_fired, f => f.type == eEventType.ResetWarehouseResource && (int)f.args[0] == House);
        Assert.Contains(_fired, f => f.type == eEventType.WarehouseItemGivePlayer && (int)f.args[0] == House);
    }

    [Fact]
    public void SavedData_ReadBackAfterARestart_IsTheSame()
    {
        Money.AddGold(1234.5f);
        Money.AddDiamond(7);
        Money.AddItem(Corn, 3);
        Money.CreateWarehouse(House);
        Money.AddWarehouseItemInfo(House, Tomato, 20);
        Money.OnWarehouseUpgrade(House);
        Singleton<WorldMgr>.Instance.AddBlockLockMap(120, 300f);
        Singleton<StorageMgr>.Instance.SaveData();

        Restart();
        Assert.Equal(1234.5f, Money.GetGold());
        Assert.Equal(7f, Money.GetDiamond());
        Assert.Equal(new Dictionary<int, int> { [Corn] = 3 }, Money.GetBackpackItem());
        Assert.True(Money.GetWarehouseInfo(House, out WarehouseInfo info));
        Assert.Equal(1, info._level);
        // The warehouse read back has an entry for each storageInfos crop, including corn, which
        // was never stored there.
        Assert.Equal(new[] { Corn, Tomato }, info._itemInfoMap.Keys);
        Assert.Equal(20, info._itemInfoMap[Tomato]._itemNum);
        Assert.Equal(300f, Singleton<WorldMgr>.Instance.GetBlockLockMap(120));
    }

    [Fact]
    public void DataChange_IsWrittenByTheSaveTimer_AndASecondStartKeepsTheRunningGame()
    {
        Money.AddGold(50);
        // A second OnStart while the game runs must keep the 50 gold already earned, not reload an
        // older save over it.
        Singleton<StorageMgr>.Instance.OnStart(); // LoadingView after a fishing trip
        Assert.Equal(50f, Money.GetGold());

        Money.AddGold(25);
        // Nothing calls SaveData here. Running TimerManager for the tick count GetTimerDelay gives
        // for 2 s lets the SaveData timer write the 75 gold that Restart then reads.
        for (int i = 0; i < TimeUtils.GetTimerDelay(2f); i++)
        {
            Singleton<TimerManager>.Instance.OnFixedUpdate();
        }
        Restart();
        Assert.Equal(75f, Money.GetGold());
    }
}
