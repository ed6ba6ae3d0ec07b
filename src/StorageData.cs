using System.Collections.Generic;

/// <summary>
/// Everything the game saves (StorageMgr writes it as JSON). Managers read and change it in place;
/// a new game starts at the first tutorial step and the first task, with no vehicle and every
/// collection empty (never null).
/// </summary>
public class StorageData
{
    public eGuideStep GuideStep = eGuideStep.BaseOperate;
    /// <summary>
    /// The current task; an id with no task row means every task is done.
    /// </summary>
    public int TaskId = 1;
    public float TaskParam;
    public bool TaskComplete;
    public int Exp;
    public long LastOfflineTime;

    public float GoldNum;
    public float DiamondNum;
    /// <summary>
    /// Item id to count; an item sold out leaves the map.
    /// </summary>
    public Dictionary<int, int> BackpackItemMap = new Dictionary<int, int>();
    /// <summary>
    /// Opened warehouses by block index (MoneyMgr).
    /// </summary>
    public Dictionary<int, WarehouseInfo> WarehouseMap = new Dictionary<int, WarehouseInfo>();
    /// <summary>
    /// Block index to the price paid: a block whose price is here is bought.
    /// </summary>
    public Dictionary<int, float> BlockLockMap = new Dictionary<int, float>();

    public Dictionary<int, int> BoatLevel = new Dictionary<int, int>();
    public List<int> FishBridges = new List<int>();
    public Dictionary<int, sFarmerInfo> FarmerMap = new Dictionary<int, sFarmerInfo>();
    public Dictionary<int, int> BlinkBoxReward = new Dictionary<int, int>();

    public int SkinId;
    public List<int> SkinIdList = new List<int>();
    public int VehicleId = -1;
    public List<int> VehicleIdList = new List<int>();
    public int WeaponId;
    public List<int> WeaponIdList = new List<int>();
}
