/// <summary>
/// A progress log for the server: a block bought (blockId, blockType; warehouseIndex -1) or a
/// worker hired for a warehouse (warehouseIndex is its block index; blockId and blockType -1).
/// </summary>
public class PlayerRecord
{
    public int uid;
    public int blockId;
    public int blockType;
    public int warehouseIndex;

    public PlayerRecord(int uid, int blockId, int blockType, int warehouseIndex)
    {
        this.uid = uid;
        this.blockId = blockId;
        this.blockType = blockType;
        this.warehouseIndex = warehouseIndex;
    }
}
