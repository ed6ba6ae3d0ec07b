/*
 * Holds the player's skin state: the current skin id and the list of unlocked ids. InitData copies
 * both from StorageMgr's sData and SaveData writes them back. Unlocking and selecting change this
 * in-memory state, raise UnlockSkin or SelectSkin events and call DataChange on StorageMgr. Skin
 * id 0 is added to the owned list on every load. A skin's ad-watch progress is kept apart from
 * sData, as a JSON copy of its config in PlayerPrefs under "skin-" plus the id.
 */
using MEvent;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 皮肤模型
/// </summary>
public class SkinMgr : Singleton<SkinMgr>
{
    /// <summary>
    /// 当前皮肤id
    /// </summary>
    int _currentId = 0;

    /// <summary>
    /// 解锁的皮肤
    /// </summary>
    List<int> _skinIdList = new List<int>();

    /// <summary>
    /// 初始化数据
    /// </summary>
    public void InitData()
    {
        StorageData sData = Singleton<StorageMgr>.Instance.sData;
        _currentId = sData.SkinId;
        // The copy means unlocks do not touch sData's own list until SaveData hands the live list
        // back.
        _skinIdList = new List<int>(sData.SkinIdList);

        // Id 0 counts as owned after every load, even when the saved list is empty, so HasSkin()
        // is true once InitData has run.
        if (!_skinIdList.Contains(0))
            _skinIdList.Add(0);
    }

    /// <summary>
    /// 保存数据
    /// </summary>
    public void SaveData()
    {
        StorageData sData = Singleton<StorageMgr>.Instance.sData;
        sData.SkinId = _currentId;
        // This hands over the live list itself, so any unlock after this call also appears in
        // sData.
        sData.SkinIdList = _skinIdList;
    }

    /// <summary>
    /// 当前皮肤id
    /// </summary>
    /// <returns></returns>
    public int GetCurrentSkinId() { return _currentId; }

    /// <summary>
    /// 是否拥有皮肤
    /// </summary>
    /// <returns></returns>
    public bool HasSkin() { return _skinIdList.Count > 0; }

    /// <summary>
    /// 是否拥有id为t的皮肤
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool HasSkin(int id) { return _skinIdList.Contains(id); }

    /// <summary>
    /// 解锁皮肤
    /// </summary>
    /// <param name="id"></param>
    public void UnlockSkin(int id)
    {
        // 已经拥有皮肤，放弃
        if (!_skinIdList.Contains(id))
        {
            // A new id is added and announced only once; DataChange still runs for an id already
            // owned.
            _skinIdList.Add(id);
            // 发送消息 解锁了id为 t 的皮肤
            MEvent.EventSystem.Instance.Fire(eEventType.UnlockSkin, id);
        }

        // 数据存储
        Singleton<StorageMgr>.Instance.DataChange();
    }

    //随机出皮肤，解锁
    public AutoConfig.o_config_skinShop RandomSkin()
    {
        // Walks the skin shop config map in its enumeration order and unlocks the first skin not
        // yet owned. The pick is therefore the first missing entry, not a random draw. Returns
        // null once every configured skin is owned.
        var list = Singleton<AutoConfig>.Instance.o_config_skinShop_map;
        foreach (var item in list)
        {
            var skin = item.Value;
            if (!_skinIdList.Contains(skin.id))
            {
                UnlockSkin(skin.id);
                return skin;
            }
        }
        return null;
    }

    /// <summary>
    /// 选择一个皮肤
    /// </summary>
    /// <param name="id"></param>
    public void SelectSkin(int id)
    {
        if (!HasSkin(id))
            return;

        // Picking the current skin again does nothing, so no duplicate event or save happens.
        if (_currentId == id)
            return;

        _currentId = id;

        // 发送消息 选择了id为 t 的皮肤
        MEvent.EventSystem.Instance.Fire(eEventType.SelectSkin,id);

        // 数据存储
        Singleton<StorageMgr>.Instance.DataChange();
    }

    public void SaveAdRemaining(int id, AutoConfig.o_config_skinShop skin)
    {
        // The whole config object is stored; SkinShopView copies only adRemainingCount back from
        // it.
        string json = JsonConvert.SerializeObject(skin);
        PlayerPrefs.SetString("skin-" + id, json);
        PlayerPrefs.Save();
    }

    public AutoConfig.o_config_skinShop GetAdRemaining(int id)
    {
        // The key is "skin-" plus the id, the same one SaveAdRemaining writes; the log prints the
        // raw stored text.
        string json = PlayerPrefs.GetString("skin-" + id);
        Debug.Log($"GetAdRemaining skin-{id}  {json}");
        if (json == null)
        {
            return null;
        }
        return JsonConvert.DeserializeObject<AutoConfig.o_config_skinShop>(json);
    }
}
