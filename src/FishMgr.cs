/*
 * Hands out increasing fish ids and maps them to live FishBase objects; it also holds the boat's
 * storage capacity and the list of stored fish.
 */
using System.Collections.Generic;

public class FishMgr : Singleton<FishMgr>
{
    private readonly Dictionary<int, FishBase> _fishMap = new Dictionary<int, FishBase>();
    private int _id = 0;
    private int _capacity = 0; //渔船仓库容量
    private readonly List<int> _harvestFishes = new List<int>(); //渔船仓库里的鱼

    public void RegisterFish(FishBase fish)
    {
        if (fish == null)
        {
            return;
        }

        // Ids start at 0 and are never reused, so Add cannot hit a duplicate key.
        fish.SetId(_id);
        _fishMap.Add(_id, fish);
        _id += 1;
    }

    public void UnRegisterFish(int id)
    {
        _fishMap.Remove(id);
    }

    public bool GetFish(int id, out FishBase fish)
    {
        return _fishMap.TryGetValue(id, out fish);
    }

    public int GetCapacity()
    {
        return _capacity;
    }

    public void SetCapacity(int value)
    {
        _capacity = value;
    }

    public List<int> GetHarvestFishes()
    {
        // Returns the live list, so callers change the stored fish directly.
        return _harvestFishes;
    }
}
