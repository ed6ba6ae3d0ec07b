/*
 * Tracks owned weapons and the current weapon id, loaded from and saved to StorageMgr's sData.
 * Weapon id 0 is added to the owned list on every load. UnlockWeapon adds an id without raising an
 * event, and selects that id when the current id is still 0. SelectWeapon raises a SelectWeapon
 * event and calls DataChange. Ad progress is stored per id as JSON in PlayerPrefs under "weapon-"
 * plus the id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武器模型
/// </summary>
public class WeaponMgr : Singleton<WeaponMgr>
{
    /// <summary>
    /// 当前武器id
    /// </summary>
    int _currentId = 0;

    /// <summary>
    /// 解锁的武器
    /// </summary>
    List<int> _weaponIdList = new List<int>();

    /// <summary>
    /// 初始化数据
    /// </summary>
    public void InitData()
    {
        StorageData sData = Singleton<StorageMgr>.Instance.sData;
        _currentId = sData.WeaponId;
        // Copying keeps unlocks out of sData's list until SaveData assigns the live list back.
        _weaponIdList = new List<int>(sData.WeaponIdList);

        // Id 0 is owned after every load, so HasWeapon(0) is true once InitData has run.
        if (!_weaponIdList.Contains(0))
            _weaponIdList.Add(0);
    }

    /// <summary>
    /// 保存数据
    /// </summary>
    public void SaveData()
    {
        StorageData sData = Singleton<StorageMgr>.Instance.sData;
        sData.WeaponId = _currentId;
        // This assigns the live list rather than a copy, so later unlocks also show up in sData.
        sData.WeaponIdList = _weaponIdList;
    }

    /// <summary>
    /// 当前武器id
    /// </summary>
    /// <returns></returns>
    public int GetCurrentWeaponId() { return _currentId; }

    /// <summary>
    /// 是否拥有id为t的武器
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool HasWeapon(int id) { return _weaponIdList.Contains(id); }

    /// <summary>
    /// 解锁武器
    /// </summary>
    /// <param name="id"></param>
    public void UnlockWeapon(int id)
    {
        // 已经拥有武器，放弃
        if (!_weaponIdList.Contains(id))
        {
            // Unlike skins and vehicles, no unlock event is raised here. When the selection below
            // runs, DataChange is called twice: once inside SelectWeapon and once at the end.
            _weaponIdList.Add(id);
        }

        // When the current id is still 0, the first weapon unlocked is selected.
        if (_currentId == 0)
            SelectWeapon(id);

        // 数据存储
        Singleton<StorageMgr>.Instance.DataChange();
    }

    //随机出武器，解锁
    public AutoConfig.o_config_vehicleShop RandomWeapon()
    {
        // Candidates come from the vehicle shop config map. The first id missing from the weapon
        // list is unlocked and that entry returned, or null when every id is present.
        var list = Singleton<AutoConfig>.Instance.o_config_vehicleShop_map;
        foreach (var item in list)
        {
            var weapon = item.Value;
            if (!_weaponIdList.Contains(weapon.id))
            {
                UnlockWeapon(weapon.id);
                return weapon;
            }
        }
        return null;
    }

    /// <summary>
    /// 选择一个武器
    /// </summary>
    /// <param name="id"></param>
    public void SelectWeapon(int id)
    {
        if (!HasWeapon(id))
            return;

        // Reselecting the current weapon returns before the event and the save.
        if (_currentId == id)
            return;

        _currentId = id;

        // 发送消息 选择了id为 t 的武器
        MEvent.EventSystem.Instance.Fire(eEventType.SelectWeapon, id);

        // 数据存储
        Singleton<StorageMgr>.Instance.DataChange();
    }

    public void SaveAdRemaining(int id, AutoConfig.o_config_weaponShop weapon)
    {
        // The whole weapon config is serialized under its id key.
        string json = JsonConvert.SerializeObject(weapon);
        PlayerPrefs.SetString("weapon-" + id, json);
        PlayerPrefs.Save();
    }

    public AutoConfig.o_config_weaponShop GetAdRemaining(int id)
    {
        // Reads the JSON stored under "weapon-" plus the id, logs it, and parses it into a weapon
        // shop config.
        string json = PlayerPrefs.GetString("weapon-" + id);
        Debug.Log($"GetAdRemaining weapon-{id}  {json}");
        if (json == null)
        {
            return null;
        }
        return JsonConvert.DeserializeObject<AutoConfig.o_config_weaponShop>(json);
    }
}
