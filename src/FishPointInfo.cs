using System;

/// <summary>
/// One kind of fish a FishPoint spawns, and its weight in the random pick.
/// </summary>
[Serializable]
public class FishPointInfo
{
    public int fishId;
    public int weight;
}
