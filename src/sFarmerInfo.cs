/// <summary>
/// A hired farmer as saved in StorageData.FarmerMap: the warehouse (block index) it serves, its
/// slot there, its level, the plant block it tends and its speed bonus per level. A struct: a
/// copy read out of a map must be written back.
/// </summary>
public struct sFarmerInfo
{
    public int _id;
    public int _warehouseId;
    public int _index;
    public int _level;
    public int _blockIndex;
    public float _speedAdd;
}
