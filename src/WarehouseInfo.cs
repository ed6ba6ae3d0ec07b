using System.Collections.Generic;

/// <summary>
/// An opened warehouse, kept by MoneyMgr under its block index: its upgrade level and the stock of
/// each storage slot (item id to ItemInfo), in the order of the config's storageInfos.
/// </summary>
public class WarehouseInfo
{
    public int _index;
    public int _level;
    public Dictionary<int, ItemInfo> _itemInfoMap = new Dictionary<int, ItemInfo>();
}
