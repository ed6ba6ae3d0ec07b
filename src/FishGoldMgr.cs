/*
 * Queues gold-coin effects and spawns them one per OnUpdate call. AddFishGold enqueues a capped
 * number of entries, each holding a random angle and a fixed distance. OnUpdate rents a FishGold
 * from the pool, places it at the fish store and hands it the entry.
 */
using System.Collections.Generic;
using UnityEngine;

public struct FishGoldInfo
{
    public float angle;
    public float distance;

    public FishGoldInfo(float angle, float distance)
    {
        this.angle = angle;
        this.distance = distance;
    }
}

public class FishGoldMgr : Singleton<FishGoldMgr>
{
    private Queue<FishGoldInfo> _fishGoldQueue = new Queue<FishGoldInfo>();
    private readonly int MaxGoldCount = 20;

    private void OnStart()
    {
    }

    private void OnDestroy()
    {
        _fishGoldQueue.Clear();
    }

    public void OnUpdate()
    {
        if (_fishGoldQueue.Count == 0)
        {
            return;
        }

        // Only one entry is taken per call, so 20 queued coins appear over 20 updates.
        var info = _fishGoldQueue.Dequeue();
        var store = FishWorld.Instance.GetFishStore();
        if (Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.FishGold, out var pool))
        {
            var item = pool.RentObject<FishGold>();
            item.transform.SetParent(store, false);
            item.transform.position = store.position;
            item.SetFishGoldInfo(info);
        }
    }

    public void AddFishGold(int gold)
    {
        // At most 20 coins are queued per call: 35 gold gives 20 entries, and zero or negative
        // gold gives none.
        if (gold > MaxGoldCount)
        {
            gold = MaxGoldCount;
        }

        for (var i = 0; i < gold; i++)
        {
            // The int overload of Random.Range gives whole angles from 0 to 359.
            _fishGoldQueue.Enqueue(new FishGoldInfo(Random.Range(0, 360), 15f));
        }
    }
}
