using System.Collections.Generic;
using MEvent;
using UnityEngine;

/// <summary>
/// Gold, diamonds, the backpack, the sell multiplier and the warehouses. All but the sell offer
/// lives in StorageMgr.sData, so it is saved with it; every change fires its event and calls
/// StorageMgr.DataChange.
/// </summary>
public class MoneyMgr : Singleton<MoneyMgr>
{
    private float _sellMultiNum = 1;
    private bool _sellMultiFlag;

    private static StorageData Data => Singleton<StorageMgr>.Instance.sData;

    private static IDictionary<int, AutoConfig.o_config_warehouse> WarehouseConfig => Singleton<AutoConfig>.Instance.o_config_warehouse_map;

    /// <summary>
    /// Called by StorageMgr.OnStart once sData is loaded: no sell offer runs at the start.
    /// </summary>
    public void InitData()
    {
        _sellMultiNum = 1;
        _sellMultiFlag = false;
    }

    #region Gold and diamonds

    public float GetGold()
    {
        return Data.GoldNum;
    }

    public float GetDiamond()
    {
        return Data.DiamondNum;
    }

    public void AddGold(float num)
    {
        Data.GoldNum += num;
        Changed(eEventType.AddGold, num);
    }

    /// <summary>
    /// False, taking nothing, when the gold is short.
    /// </summary>
    public bool ConsumeGold(float num)
    {
        if (Data.GoldNum < num)
        {
            return false;
        }
        Data.GoldNum -= num;
        Changed(eEventType.ConsumeGold, num);
        return true;
    }

    public void AddDiamond(int num)
    {
        Data.DiamondNum += num;
        Changed(eEventType.AddDiamond, num);
    }

    /// <summary>
    /// False, taking nothing, when the diamonds are short.
    /// </summary>
    public bool ConsumeDiamond(float num)
    {
        if (Data.DiamondNum < num)
        {
            return false;
        }
        Data.DiamondNum -= num;
        Changed(eEventType.ConsumeDiamond, num);
        return true;
    }

    #endregion

    #region Backpack and selling

    public void AddItem(int id, int num)
    {
        if (num <= 0)
        {
            return;
        }
        Data.BackpackItemMap[id] = GetItemNum(id) + num;
        Changed(eEventType.ItemChange, id, num);
    }

    public int GetItemNum(int id)
    {
        return Data.BackpackItemMap.TryGetValue(id, out int num) ? num : 0;
    }

    public Dictionary<int, int> GetBackpackItem()
    {
        return Data.BackpackItemMap;
    }

    /// <summary>
    /// The whole stock of the item, when there is any.
    /// </summary>
    public bool GetSellItemInfo(int id, out ItemInfo item)
    {
        item = new ItemInfo(id, GetItemNum(id));
        return item._itemNum > 0;
    }

    /// <summary>
    /// Takes the sold items out of the backpack (a sold-out item leaves it). ItemChange goes out
    /// with an added count of 0, so the backpack display refreshes and a sale never counts
    /// against a plant task. The gold comes later, through CreateCoinObj.
    /// </summary>
    public void SellItemInfo(ItemInfo item)
    {
        if (item._itemNum <= 0)
        {
            return;
        }
        int left = GetItemNum(item._itemId) - item._itemNum;
        if (left > 0)
        {
            Data.BackpackItemMap[item._itemId] = left;
        }
        else
        {
            Data.BackpackItemMap.Remove(item._itemId);
        }
        Changed(eEventType.ItemChange, item._itemId, 0);
    }

    /// <summary>
    /// Sells every backpack item that has a shop price and fires SellAllItem with the total, which
    /// MainView pays out as coins. For AssistantMgr.OneKeySell.
    /// </summary>
    public void SellAllItem()
    {
        int total = 0;
        foreach (int id in new List<int>(Data.BackpackItemMap.Keys))
        {
            if (Singleton<AutoConfig>.Instance.o_config_shop_map.TryGetValue(id, out AutoConfig.o_config_shop shop)
                && GetSellItemInfo(id, out ItemInfo item))
            {
                total += shop.price * item._itemNum;
                SellItemInfo(item);
            }
        }
        if (total > 0)
        {
            Singleton<EventSystem>.Instance.Fire(eEventType.SellAllItem, total);
        }
    }

    /// <summary>
    /// Pays a market sale: a pooled coin drops at the market's gold area and adds the gold
    /// (price x count x multiplier) when it reaches the wallet.
    /// </summary>
    public void CreateCoinObj(ItemInfo item, int blockIndex)
    {
        Vector3 position = Vector3.zero;
        if (Singleton<WorldMgr>.Instance.GetBlock(blockIndex, out SceneBlock block) && block != null)
        {
            MarketBlock market = block as MarketBlock;
            position = market != null ? market.GetGoldPosition() : block.transform.position;
        }
        CoinObj coin = RentCoin(position);
        if (coin != null)
        {
            coin.SetGoldNum(item);
        }
    }

    /// <summary>
    /// A reward coin of the given gold, rising from the player.
    /// </summary>
    public void CreateAdCoinObj(int gold)
    {
        ScenePlayer player = Singleton<WorldMgr>.Instance.GetPlayer();
        CoinObj coin = RentCoin(player != null ? player.transform.position : Vector3.zero);
        if (coin != null)
        {
            coin.OnPlayRewardAni(gold);
        }
    }

    private static CoinObj RentCoin(Vector3 position)
    {
        if (!Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.CoinObj, out Pool pool))
        {
            return null;
        }
        CoinObj coin = pool.RentObject<CoinObj>();
        if (coin != null)
        {
            coin.transform.position = position;
        }
        return coin;
    }

    #endregion

    #region Sell multiplier

    /// <summary>
    /// Draws the offer SellDialog shows: 2, 3 or 4 times the price.
    /// </summary>
    public void ResetSellMultiNum()
    {
        _sellMultiNum = Random.Range(2, 5);
    }

    public float GetSellMultiNum()
    {
        return _sellMultiNum;
    }

    public bool GetSellMultiFlag()
    {
        return _sellMultiFlag;
    }

    /// <summary>
    /// Called in two situations: by SellDialog when its ad has been watched (the offer is taken:
    /// sales pay the multiplier) and by MarketBlock when the player leaves the market (the offer
    /// ends). The dialog is open in the first only, which tells them apart.
    /// </summary>
    public void SetSellMulti()
    {
        _sellMultiFlag = Singleton<UIManager>.Instance.GetSingletonUi(eUIType.SellDialog, out LayerBase _);
    }

    #endregion

    #region Warehouses

    /// <summary>
    /// Opens the warehouse of a configured warehouse block, once (every scene load calls it), and
    /// fires CreateWarehouse with the number opened.
    /// </summary>
    public void CreateWarehouse(int index)
    {
        if (!Data.WarehouseMap.ContainsKey(index) && WarehouseConfig.TryGetValue(index, out AutoConfig.o_config_warehouse config))
        {
            Data.WarehouseMap.Add(index, NewWarehouse(config));
            Singleton<StorageMgr>.Instance.DataChange();
        }
        Singleton<EventSystem>.Instance.Fire(eEventType.CreateWarehouse, Data.WarehouseMap.Count);
    }

    public bool GetWarehouseInfo(int index, out WarehouseInfo info)
    {
        return Data.WarehouseMap.TryGetValue(index, out info);
    }

    public Dictionary<int, WarehouseInfo> GetOpenedWareHouse()
    {
        return Data.WarehouseMap;
    }

    /// <summary>
    /// The configured warehouses not opened yet, as new empty ones (not kept).
    /// </summary>
    public Dictionary<int, WarehouseInfo> GetUnAllWarehouse()
    {
        var map = new Dictionary<int, WarehouseInfo>();
        foreach (var kvp in WarehouseConfig)
        {
            if (!Data.WarehouseMap.ContainsKey(kvp.Key))
            {
                map.Add(kvp.Key, NewWarehouse(kvp.Value));
            }
        }
        return map;
    }

    /// <summary>
    /// What each slot holds at most: capacity + level x upgradeCapacity; 0 for an unknown warehouse.
    /// </summary>
    public int GetWarehouseCapacity(int index)
    {
        if (!GetWarehouseInfo(index, out WarehouseInfo info) || !WarehouseConfig.TryGetValue(index, out AutoConfig.o_config_warehouse config))
        {
            return 0;
        }
        return config.capacity + info._level * config.upgradeCapacity;
    }

    /// <summary>
    /// The stock of all slots together.
    /// </summary>
    public int GetWarehouseCurrentCapacity(int index)
    {
        int num = 0;
        if (GetWarehouseInfo(index, out WarehouseInfo info))
        {
            foreach (ItemInfo item in info._itemInfoMap.Values)
            {
                num += item._itemNum;
            }
        }
        return num;
    }

    /// <summary>
    /// Whether the item's slot has no room; for item -1 (a farmer carrying nothing), whether no
    /// slot has room. An unknown warehouse or an item it does not store counts as full.
    /// </summary>
    public bool CheckWarehouseFull(int index, int itemId)
    {
        if (!GetWarehouseInfo(index, out WarehouseInfo info))
        {
            return true;
        }
        int capacity = GetWarehouseCapacity(index);
        if (itemId == -1)
        {
            foreach (ItemInfo item in info._itemInfoMap.Values)
            {
                if (item._itemNum < capacity)
                {
                    return false;
                }
            }
            return true;
        }
        return !info._itemInfoMap.TryGetValue(itemId, out ItemInfo slot) || slot._itemNum >= capacity;
    }

    /// <summary>
    /// Stores what fits of the items in their slot and refuses the rest; false, storing nothing,
    /// when the slot is full or the warehouse does not store the item.
    /// </summary>
    public bool AddWarehouseItemInfo(int index, int itemId, int num)
    {
        if (num <= 0 || !GetWarehouseInfo(index, out WarehouseInfo info) || !info._itemInfoMap.TryGetValue(itemId, out ItemInfo slot))
        {
            return false;
        }
        int room = GetWarehouseCapacity(index) - slot._itemNum;
        if (room <= 0)
        {
            return false;
        }
        slot._itemNum += Mathf.Min(num, room);
        info._itemInfoMap[itemId] = slot;
        Changed(eEventType.WarehouseItemChange, index);
        return true;
    }

    /// <summary>
    /// Moves the warehouse's whole stock into the backpack (AddItem, so ItemChange goes out per
    /// item), then fires ResetWarehouseResource and WarehouseItemGivePlayer.
    /// </summary>
    public void GetWarehouseResource(int index)
    {
        if (!GetWarehouseInfo(index, out WarehouseInfo info))
        {
            return;
        }
        foreach (int id in new List<int>(info._itemInfoMap.Keys))
        {
            int num = info._itemInfoMap[id]._itemNum;
            if (num > 0)
            {
                info._itemInfoMap[id] = new ItemInfo(id, 0);
                AddItem(id, num);
            }
        }
        Changed(eEventType.ResetWarehouseResource, index);
        Singleton<EventSystem>.Instance.Fire(eEventType.WarehouseItemGivePlayer, index);
    }

    public void GetAllWarehouseResource()
    {
        foreach (int index in new List<int>(Data.WarehouseMap.Keys))
        {
            GetWarehouseResource(index);
        }
    }

    /// <summary>
    /// Raises the level while it is below the number of upgrade prices. The callers pay first and
    /// fire WarehouseUpgrade themselves.
    /// </summary>
    public bool OnWarehouseUpgrade(int index)
    {
        if (!GetWarehouseInfo(index, out WarehouseInfo info) || !WarehouseConfig.TryGetValue(index, out AutoConfig.o_config_warehouse config)
            || info._level >= config.upgradeGold.Count)
        {
            return false;
        }
        info._level++;
        Singleton<StorageMgr>.Instance.DataChange();
        return true;
    }

    private static WarehouseInfo NewWarehouse(AutoConfig.o_config_warehouse config)
    {
        var info = new WarehouseInfo { _index = config.id };
        foreach (AutoConfig.sWarehouseStorage storage in config.storageInfos)
        {
            info._itemInfoMap[storage._id] = new ItemInfo(storage._id, 0);
        }
        return info;
    }

    #endregion

    private static void Changed(eEventType type, params object[] args)
    {
        Singleton<StorageMgr>.Instance.DataChange();
        Singleton<EventSystem>.Instance.Fire(type, args);
    }
}
