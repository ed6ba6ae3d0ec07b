/// <summary>
/// Item id paired with a count, used for shop pricing and warehouse stock.
/// </summary>
public struct ItemInfo
{
	public int _itemId;
	public int _itemNum;

	public ItemInfo (int id, int num)
	{
		this._itemId = id;
		this._itemNum = num;
	}
}
