/*
 * Holds the player's vehicle state: the selected vehicle id and the list of unlocked ids. InitData
 * copies both from StorageMgr's sData and SaveData writes them back. Unlocking and selecting raise
 * UnlockVehicle or SelectVehicle events and call DataChange on StorageMgr. The current id starts
 * at -1, which HaseSelected treats as nothing selected. No default vehicle is added on load, so
 * the owned list can be empty. Per-vehicle ad progress is stored as JSON in PlayerPrefs under
 * "vehicle-" plus the id.
 */
using MEvent;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 载具模型
/// </summary>
public class VehicleMgr : Singleton<VehicleMgr>
{
    /// <summary>
    /// 当前解锁的载具
    /// </summary>
    int _currentId = -1;

    /// <summary>
    /// 解锁的载具
    /// </summary>
    List<int> _vehicleIdList = new List<int>();

    /// <summary>
    /// 初始化数据
    /// </summary>
    public void InitData()
    {
        StorageData sData = Singleton<StorageMgr>.Instance.sData;
        _currentId = sData.VehicleId;
        // Copying into a new list keeps unlocks away from sData's list until SaveData assigns the
        // live list back.
        _vehicleIdList = new List<int>(sData.VehicleIdList);
    }

    /// <summary>
    /// 保存数据
    /// </summary>
    public void SaveData()
    {
        StorageData sData = Singleton<StorageMgr>.Instance.sData;
        sData.VehicleId = _currentId;
        // The live list is assigned, not a copy, so later unlocks also reach sData.
        sData.VehicleIdList = _vehicleIdList;
    }

    /// <summary>
    /// 当前载具id
    /// </summary>
    /// <returns></returns>
    public int GetCurrentVehicleId() { return _currentId; }

    /// <summary>
    /// 是否拥有载具
    /// </summary>
    /// <returns></returns>
    public bool HasVehicle() { return _vehicleIdList.Count > 0; }

    /// <summary>
    ///  是否拥有id为t的载具
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool HasVehicle(int id) { return _vehicleIdList.Contains(id); }

    /// <summary>
    /// Unlocks and returns the first vehicle in the config map's enumeration order that is not yet
    /// owned, and returns null when all are owned.
    /// </summary>
    public AutoConfig.o_config_vehicleShop RandomVehicle()
    {
        var list = Singleton<AutoConfig>.Instance.o_config_vehicleShop_map;
        foreach (var item in list)
        {
            var vehicle = item.Value;
            if (!_vehicleIdList.Contains(vehicle.id))
            {
                UnlockVehicle(vehicle.id);
                return vehicle;
            }
        }
        return null;
    }

    /// <summary>
    /// 解锁载具
    /// </summary>
    /// <param name="id"></param>
    public void UnlockVehicle(int id)
    {
        // 已经拥有载具，放弃
        if (!_vehicleIdList.Contains(id))
        {
            // Only a new id is added and announced; DataChange runs either way.
            _vehicleIdList.Add(id);
            // 发送消息 解锁了id为 t 的载具
            MEvent.EventSystem.Instance.Fire(eEventType.UnlockVehicle, id);
        }

        // 数据存储
        Singleton<StorageMgr>.Instance.DataChange();
    }

    /// <summary>
    /// False only while the current id is negative, which is -1 before InitData and otherwise
    /// whatever sData.VehicleId held.
    /// </summary>
    public bool HaseSelected() { return _currentId > -1; }

    /// <summary>
    /// 选择一个载具
    /// </summary>
    /// <param name="id"></param>
    public void SelectVehicle(int id)
    {
        if (!HasVehicle(id))
            return;

        // Reselecting the current vehicle exits before any event or save.
        if (_currentId == id)
            return;

        _currentId = id;

        // 发送消息 选择了id为 t 的载具
        MEvent.EventSystem.Instance.Fire(eEventType.SelectVehicle, id);

        // 数据存储
        Singleton<StorageMgr>.Instance.DataChange();
    }

    public void SaveAdRemaining(int id, AutoConfig.o_config_vehicleShop vehicle)
    {
        // The full config is saved; VehicleShopView reads only adRemainingCount from it.
        string json = JsonConvert.SerializeObject(vehicle);
        PlayerPrefs.SetString("vehicle-" + id, json);
        PlayerPrefs.Save();
    }

    public AutoConfig.o_config_vehicleShop GetAdRemaining(int id)
    {
        // The key is "vehicle-" plus the id, matching SaveAdRemaining; the raw text is logged
        // before parsing.
        string json = PlayerPrefs.GetString("vehicle-" + id);
        Debug.Log($"GetAdRemaining vehicle-{id}  {json}");
        if (json == null)
        {
            return null;
        }
        return JsonConvert.DeserializeObject<AutoConfig.o_config_vehicleShop>(json);
    }
}
