/*
 * Manages farmers assigned to warehouse slots. It keeps a record map by id, a lookup from
 * "warehouse_slot" keys to ids, and a map of spawned scene farmers. InitData registers the saved
 * records and queues them. Their scene objects are spawned only when the WorldLoaded event bound
 * in OnStart fires, because the warehouse blocks must exist first. The public AddFarmer registers
 * a new farmer and spawns it at once. SaveData hands the record map to storage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FarmerMgr : Singleton<FarmerMgr>
{
    /// <summary>
    /// This is the next id to assign. It increases only when a record is added, so ids run from 0
    /// in the order farmers are added.
    /// </summary>
    private int _id = 0;
    private readonly Dictionary<int, sFarmerInfo> _farmerMap = new Dictionary<int, sFarmerInfo>();
    /// <summary>
    /// Keys come from GetKey. For example, warehouse 3, slot 1 gives "3_1".
    /// </summary>
    private readonly Dictionary<string, int> _farmerIdMap = new Dictionary<string, int>();

    private readonly Dictionary<int, SceneFarmer> _sceneFarmerMap = new Dictionary<int, SceneFarmer>();
    /// <summary>
    /// Holds saved records that wait for the world to load before their scene objects can be
    /// placed.
    /// </summary>
    private readonly Queue<sFarmerInfo> _laterAddFarmerQueue = new Queue<sFarmerInfo>();
    private MEvent.EventObject _worldLoadedEO;

    public void OnStart()
    {
        _worldLoadedEO = Singleton<MEvent.EventSystem>.Instance.Bind(eEventType.WorldLoaded, OnWorldLoaded);
    }

    public void OnEnd()
    {
        _farmerIdMap.Clear();
        _sceneFarmerMap.Clear();
        _laterAddFarmerQueue.Clear();
        Singleton<MEvent.EventSystem>.Instance.UnBind(_worldLoadedEO);
    }

    public void InitData()
    {
        StorageData storageData = Singleton<StorageMgr>.Instance.sData;
        // A reload (after a fishing trip, when OnEnd has cleared the id map) rebuilds the records from the save.
        _farmerMap.Clear();
        // Resetting the counter numbers the loaded farmers again from 0, in the order the saved
        // map is enumerated.
        _id = 0;
        if (storageData.FarmerMap != null && storageData.FarmerMap.Count > 0)
        {
            foreach (var item in storageData.FarmerMap)
            {
                sFarmerInfo farmer = item.Value;
                AddFarmerLater(farmer);
            }
        }
    }

    public void SaveData()
    {
        Singleton<StorageMgr>.Instance.sData.FarmerMap = _farmerMap;
    }

    public bool GetFarmerInfo(int id, out sFarmerInfo farmer)
    {
        return _farmerMap.TryGetValue(id, out farmer);
    }

    public Dictionary<int, sFarmerInfo> GetFarmerInfos()
    {
        return _farmerMap;
    }

    public bool GetFarmerInfo(int warehouseId, int index, out sFarmerInfo farmer)
    {
        int id = GetFarmerId(warehouseId, index);
        return GetFarmerInfo(id, out farmer);
    }

    public int GetFarmerId(int warehouseId, int index)
    {
        string key = GetKey(warehouseId, index);

        int id;
        if (_farmerIdMap.TryGetValue(key, out id))
        {
            return id;
        }
        // -1 is never assigned as an id, so lookups with it find no record.
        return -1;
    }

    public bool GetFarmer(int id, out SceneFarmer farmer)
    {
        return _sceneFarmerMap.TryGetValue(id, out farmer);
    }

    // index农民索引，blockIndex方块索引
    private bool AddFarmerInfo(int warehouseId, int index, int level, int blockIndex, out sFarmerInfo farmerInfo)
    {
        sFarmerInfo farmer = new sFarmerInfo();
        string key = GetKey(warehouseId, index);
        // A slot that is already taken returns false with a default record and changes nothing, so
        // each warehouse slot holds at most one farmer.
        if (_farmerIdMap.ContainsKey(key))
        {
            farmerInfo = farmer;
            return false;
        }
        _farmerIdMap.Add(key, _id);
        farmer._id = _id;
        farmer._warehouseId = warehouseId;
        farmer._index = index;
        farmer._level = level;
        farmer._blockIndex = blockIndex;
        farmer._speedAdd = 0;
        AutoConfig.o_config_warehouse warehouseConfig;
        if (Singleton<AutoConfig>.Instance.o_config_warehouse_map.TryGetValue(warehouseId, out warehouseConfig))
        {
            // The bonus comes from this slot's entry in the warehouse config, so index is expected
            // to lie within npcInfo.
            farmer._speedAdd = warehouseConfig.npcInfo[index]._addSpeed;
        }
        // The record is overwritten rather than added if this id is already present.
        if (_farmerMap.ContainsKey(_id))
        {
            _farmerMap[_id] = farmer;
        }
        else
        {
            _farmerMap.Add(_id, farmer);
        }
        
        _id++;
        Singleton<StorageMgr>.Instance.DataChange();
        farmerInfo = farmer;
        return true;
    }

    private void AddFarmerLater(sFarmerInfo farmerInfo)
    {
        sFarmerInfo farmer;
        if (AddFarmerInfo(farmerInfo._warehouseId, farmerInfo._index, farmerInfo._level, farmerInfo._blockIndex, out farmer))
        {
            // Only records that were registered are queued, so a duplicate slot in the save spawns
            // nothing.
            _laterAddFarmerQueue.Enqueue(farmerInfo);
        }
    }

    private void OnWorldLoaded(params object[] args)
    {
        AddFarmer();
    }

    private void AddFarmer()
    {
        // The queue is drained, so each queued farmer is spawned once even if WorldLoaded fires
        // again.
        while (_laterAddFarmerQueue.Count > 0)
        {
            sFarmerInfo farmerInfo = _laterAddFarmerQueue.Dequeue();
            GameObject obj = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabRole, "SceneFarmer");
            if (obj != null)
            {
                GameObject inst = GameObject.Instantiate(obj);
                Vector3 warehousePosition = Vector3.zero;
                SceneBlock block;
                if (Singleton<WorldMgr>.Instance.GetBlock(farmerInfo._warehouseId, out block))
                {
                    warehousePosition = block.transform.position;
                    warehousePosition.y += 1.2f;
                }
                Singleton<WorldMgr>.Instance.AddBiology(inst.transform, warehousePosition);
                SceneFarmer sceneFarmer = inst.GetComponent<SceneFarmer>();
                sceneFarmer.OnInit(farmerInfo._id, farmerInfo._warehouseId, farmerInfo._blockIndex);
                _sceneFarmerMap.Add(farmerInfo._id, sceneFarmer);
            }
        }
        
    }

    public void AddFarmer(int warehouseId, int index, int level, int blockIndex)
    {
        sFarmerInfo farmerInfo;
        // A slot that is already filled returns here, before spawning or firing AddFarmer.
        if (!AddFarmerInfo(warehouseId, index, level, blockIndex, out farmerInfo))
        {
            return;
        }
        GameObject obj = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabRole, "SceneFarmer");
        if (obj != null)
        {
            GameObject inst = GameObject.Instantiate(obj);
            Vector3 warehousePosition = Vector3.zero;
            SceneBlock block;
            if (Singleton<WorldMgr>.Instance.GetBlock(warehouseId, out block))
            {
                warehousePosition = block.transform.position;
                warehousePosition.y += 1.2f;
            }
            Singleton<WorldMgr>.Instance.AddBiology(inst.transform, warehousePosition);
            SceneFarmer sceneFarmer = inst.GetComponent<SceneFarmer>();
            sceneFarmer.OnInit(farmerInfo._id, warehouseId, blockIndex);
            _sceneFarmerMap.Add(farmerInfo._id, sceneFarmer);
            Singleton<StorageMgr>.Instance.DataChange();
        }
        // This fires even when the prefab failed to load. It passes the number of spawned farmers,
        // not the number of records.
        Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.AddFarmer, _sceneFarmerMap.Count);
    }

    public void UpgradeNpc(int warehouseId, int index)
    {
        int id = GetFarmerId(warehouseId, index);
        sFarmerInfo farmer;
        if (!_farmerMap.TryGetValue(id, out farmer))
        {
            return;
        }
        // The changed record is written back to the map, so the increment is stored even if the
        // lookup returned a copy.
        farmer._level++;
        _farmerMap[id] = farmer;
    }

    public float GetFarmerSpeedAdd(int id)
    {
        sFarmerInfo farmer;
        if (!_farmerMap.TryGetValue(id, out farmer))
        {
            return 1;
        }
        // The bonus scales with level: a _speedAdd of 0.5 at level 3 gives 1.5. An unknown id
        // gives 1.
        return farmer._speedAdd * farmer._level;
    }

    private string GetKey(int warehouseId, int index)
    {
        return string.Format("{0}_{1}", warehouseId, index);
    }

    /// <summary>
    /// True if any opened warehouse has an empty slot whose price is at most the current gold.
    /// </summary>
    public bool CanUnlocked()
    {
        foreach (var kvp in Singleton<MoneyMgr>.Instance.GetOpenedWareHouse())
        {
            WarehouseInfo warehouseInfo = kvp.Value;
            AutoConfig.o_config_warehouse warehouseConfig;
            // The warehouse's _index serves both as its config key and as the warehouseId in
            // farmer keys.
            if (!Singleton<AutoConfig>.Instance.o_config_warehouse_map.TryGetValue(warehouseInfo._index, out warehouseConfig))
            {
                continue;
            }
            int count = warehouseConfig.npcInfo.Length;
            for (int i = 0; i < count; ++i)
            {
                sFarmerInfo farmer;
                if (Singleton<FarmerMgr>.Instance.GetFarmerInfo(warehouseInfo._index, i, out farmer))
                {
                    continue;
                }
                int price = warehouseConfig.npcInfo[i]._price;
                // Gold at the price counts, as hiring accepts it: 100 gold with a price of 100 does.
                if (Singleton<MoneyMgr>.Instance.GetGold() >= price)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
