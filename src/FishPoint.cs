/*
 * Spawns fish around this point by weighted random choice and tracks how many are alive. Awake
 * registers with FishPointMgr for an id, and Start uses that id as the owner key of two timers
 * that call CreateFish. HarvestFish events remove caught fish from the list, so new ones can
 * spawn.
 */
using static AutoConfig;
using System.Collections.Generic;
using UnityEngine;

public class FishPoint : MonoBehaviour
{
    [SerializeField]
    private FishPointInfo[] FishPointInfos;

    [SerializeField]
    private float Range = 3f;

    [SerializeField]
    private float CreateTime = 3f;

    [SerializeField]
    private int MaxFishCount = 5;

    private int _objId;
    private readonly List<int> _fishList = new List<int>();
    private int _allWeight;
    private MEvent.EventObject _harvestFishEO;

    private void Awake()
    {
        Singleton<FishPointMgr>.Instance.AddFishPoint(this);
    }

    private void Start()
    {
        for (var i = 0; i < FishPointInfos.Length; i++)
        {
            var config = FishPointInfos[i];
            // The total weight is the upper bound of the roll in CreateFish.
            _allWeight += config.weight;
        }

        _harvestFishEO = Singleton<MEvent.EventSystem>.Instance.Bind(eEventType.HarvestFish, OnHarvestFish);
        // Both timers are keyed by _objId, which is set in Awake, so OnDestroy can kill them.
        Singleton<TimerManager>.Instance.Launch(eTimerName.CreateAllFish, 0, MaxFishCount, 1, _objId, CreateFish);
        Singleton<TimerManager>.Instance.Launch(eTimerName.CreateFish, 120, -1, TimeUtils.GetTimerDelay(CreateTime),
                                                _objId, CreateFish);
    }

    private void OnDestroy()
    {
        Singleton<MEvent.EventSystem>.Instance.UnBind(_harvestFishEO);
        Singleton<TimerManager>.Instance.Kill(eTimerName.CreateAllFish, _objId);
        Singleton<TimerManager>.Instance.Kill(eTimerName.CreateFish, _objId);
    }

    public void SetId(int id)
    {
        _objId = id;
    }

    public float GetRange()
    {
        return Range;
    }

    private void CreateFish(params object[] args)
    {
        // The count drops only when a HarvestFish event reports a fish from this list.
        if (_fishList.Count >= MaxFishCount)
        {
            return;
        }

        // Weighted pick: with weights 3 and 1, a roll of 2.5 leaves -0.5 at the first entry and
        // picks it, while 3.5 leaves 0.5 and then -0.5 at the second; if no entry matches, fishId
        // stays 0 and the config lookup decides.
        var roll = Random.Range(0f, _allWeight);
        var fishId = 0;
        for (var i = 0; i < FishPointInfos.Length; i++)
        {
            var config = FishPointInfos[i];
            roll -= config.weight;
            if (roll <= 0)
            {
                fishId = config.fishId;
                break;
            }
        }

        if (!Singleton<AutoConfig>.Instance.o_config_fish_map.TryGetValue(fishId, out var fishConfig))
        {
            return;
        }

        var fishObj = Object.Instantiate(AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.Fish, fishConfig.resName));

        var pos = Random.insideUnitCircle * Range;
        // The position is set before parenting, with worldPositionStays false, so it becomes an
        // offset from this point.
        fishObj.transform.localPosition = new Vector3(pos.x, 0, pos.y);
        fishObj.transform.SetParent(transform, false);

        var fish = fishObj.GetComponent<FishBase>();
        fish.SetFishId(fishId);
        // GetId is valid here because FishBase registers itself in Awake, during Instantiate.
        _fishList.Add(fish.GetId());
    }

    private void OnHarvestFish(params object[] args)
    {
        // args[0] is the fish instance id fired by FishBase.SetHarvest; every point receives the
        // event, and ids from other points are simply not found in this list.
        var id = (int)args[0];
        _fishList.Remove(id);
    }
}
