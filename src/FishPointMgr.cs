/*
 * Gives each FishPoint a sequential id from 0 and keeps it in a map; FishPoint calls this from
 * Awake, so the id exists before its timers start.
 */
using System.Collections.Generic;

public class FishPointMgr : Singleton<FishPointMgr>
{
    private readonly Dictionary<int, FishPoint> _fishPointMap = new Dictionary<int, FishPoint>();
    private int _id = 0;

    public void AddFishPoint(FishPoint fishPoint)
    {
        fishPoint.SetId(_id);
        _fishPointMap.Add(_id++, fishPoint);
    }
}
