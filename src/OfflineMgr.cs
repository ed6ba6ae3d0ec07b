/*
 * Turns the time between SaveData and InitData into whole seconds, and on OnStart gives each
 * farmer working a plant block that plant's fruit in their warehouse. InitData has to run before
 * OnStart, or the reward is zero.
 */
using UnityEngine;

/// <summary>
/// 离线处理系统
/// </summary>
public class OfflineMgr : Singleton<OfflineMgr>
{
    private int _second = 0;    //0表示没有离线奖励
    private readonly float OfflineRewardRatio = 0.5f;      //离线奖励比率

    public void OnStart()
    {
        SendReward();
    }

    public void InitData()
    {
        var now = TimeUtils.Now;      //当前时间
        var lastTime = Singleton<StorageMgr>.Instance.sData.LastOfflineTime;
        // Without a saved time, _second stays 0 and no reward is given.
        if (lastTime <= 0) { return; }
        var delta = now - lastTime;       //毫秒
        // The delta is in milliseconds. Example: 125500 ms becomes 125 seconds.
        _second = Mathf.FloorToInt((float)delta / 1000);           //向下取整
    }

    public void SaveData()
    {
        Singleton<StorageMgr>.Instance.sData.LastOfflineTime = TimeUtils.Now;
    }

    public void SendReward()
    {
        var worldMgr = Singleton<WorldMgr>.Instance;
        var farmerEnum = Singleton<FarmerMgr>.Instance.GetFarmerInfos().GetEnumerator();    //获取工人列表
        // Each qualifying farmer gets the same amount from GetMaxOfflineNum; the amount is not
        // divided among farmers.
        while (farmerEnum.MoveNext())
        {
            sFarmerInfo farmer = farmerEnum.Current.Value;      //获取工人工作的位置
            if (Singleton<AutoConfig>.Instance.o_config_farm.TryGetValue(farmer._blockIndex, out AutoConfig.sFarmConfig config)
                && Singleton<AutoConfig>.Instance.o_config_block_map.TryGetValue(config._blockId, out AutoConfig.o_config_block block)
                    && block.blockType == AutoConfig.eBlockType.Plant)
            {
                //检索到对应的土地并且地块类型是种植类型 获取对应的种植类型
                AutoConfig.ePlantType plantType = block.plantType;
                if (Singleton<PlantMgr>.Instance.GetPlantId(plantType, out int plantId)
                    && Singleton<AutoConfig>.Instance.o_config_plant_map.TryGetValue(plantId, out AutoConfig.o_config_plant plantConfig))
                {
                    //离线奖励
                    var num = GetMaxOfflineNum();
                    if (num > 0)
                    {
                        Singleton<MoneyMgr>.Instance.AddWarehouseItemInfo(farmer._warehouseId, plantConfig.fruit, num);     //将当前种植的物品增加指定数值
                    }
                }
            }
        }
        // Resetting here means a second SendReward call grants nothing.
        _second = 0;
    }

    /// <summary>
    /// 离线奖励：按离线秒数乘以离线奖励比率
    /// </summary>
    public int GetMaxOfflineNum()
    {
        // Example: 125 seconds times 0.5 gives 62.5, floored to 62.
        return Mathf.FloorToInt(_second * OfflineRewardRatio);
    }
}
