/*
 * Player fishing boat. Touch drags steer its rigidbody, and fish entering its trigger are tracked
 * and hooked onto free rods. HarvestFish, SellFish and SkillLevelChange events move catches into
 * the hold, sell them, and recompute stats. _fishIdSet holds fish in range, _currentFishMap maps
 * rod index to hooked fish, and _harvestFishes is a list obtained from FishMgr holding caught fish
 * config ids that GetAllPrice sums. The load lives in FishMgr while the maximum is _maxCapacity,
 * and each load change here is followed by FishCapacityChange(current, max).
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MEvent;

/// <summary>
/// 钓鱼船
/// </summary>
public class FishingBoat : MonoBehaviour
{
    /// <summary>
    /// Rod i serves boat line i and must have a child named Point, used as the line's boat end.
    /// </summary>
    [SerializeField] private Transform[] Rods;

    /// <summary>
    /// Ring shown whenever a fish gets hooked; it is hidden when no fish remains in range or the
    /// hold is full.
    /// </summary>
    [SerializeField]
    private Transform Round;
    
    /// <summary>
    /// 出售鱼的位置
    /// </summary>
    [SerializeField] private Transform HarvestPoint;
    
    /// <summary>
    /// 刚性体
    /// </summary>
    private Rigidbody _rigidbody;

    /// <summary>
    /// 触摸点位
    /// </summary>
    private Vector2 _touchPoint;
    
    /// <summary>
    /// 速度
    /// </summary>
    private float _speed = 1;

    /// <summary>
    /// 摇晃角度
    /// </summary>
    private readonly float ShakeAngle = 5;
    /// <summary>
    /// 摇晃时间
    /// </summary>
    private readonly float ShakeTime = 1;

    /// <summary>
    /// Instance ids of fish inside the trigger; an entering fish is added even when it cannot be
    /// hooked, so ChangeFish can pick it up later while it stays in range.
    /// </summary>
    private readonly HashSet<int> _fishIdSet = new HashSet<int>();
    
    /// <summary>
    /// Rod index to hooked fish; a missing key or a null value both mark a free rod, since exit
    /// nulls the slot while harvest removes the key.
    /// </summary>
    private readonly Dictionary<int, FishBase> _currentFishMap = new Dictionary<int, FishBase>();
    
    /// <summary>
    /// 渔线数量
    /// </summary>
    private int _boatLineCount;

    /// <summary>
    /// Fetched from FishMgr during construction, before Awake; harvesting appends config ids and
    /// selling clears the list.
    /// </summary>
    private readonly List<int> _harvestFishes = Singleton<FishMgr>.Instance.GetHarvestFishes();
    /// <summary>
    /// Zero until Start calls OnSkillLevelChange.
    /// </summary>
    private int _maxCapacity;
    private EventObject _harvestFishEO;
    private EventObject _sellFishEO;

    private EventObject _skillLevelChangeEO;
    private readonly float BoatShakeYOffset = 0.3f;
    private readonly float BoatShakeYTime = 0.2f;

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }

    private void Start()
    {
        FishWorld.Instance.GetFishCamera().SetFocusTransform(transform);
        // Sways to +5° over one second, to -5° over two, back to 0 over one, looping forever;
        // SetTarget(transform) lets the DOKill in OnDestroy stop it.
        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOLocalRotate(new Vector3(0,0, ShakeAngle), ShakeTime).SetEase(Ease.InOutSine));
        sequence.Append(transform.DOLocalRotate(new Vector3(0,0, -ShakeAngle), 2 * ShakeTime).SetEase(Ease.InOutSine));
        sequence.Append(transform.DOLocalRotate(new Vector3(0,0, 0), ShakeTime).SetEase(Ease.InOutSine));
        sequence.SetLoops(-1).SetTarget(transform);

        // Called first so _maxCapacity, _boatLineCount and _speed are set before handlers are
        // bound and before the capacity event below reports the maximum.
        OnSkillLevelChange();
        EventSystem eventSystem = Singleton<EventSystem>.Instance;
        _harvestFishEO = eventSystem.Bind(eEventType.HarvestFish, OnHarvestFish);
        _sellFishEO = eventSystem.Bind(eEventType.SellFish, OnSellFish);
        _skillLevelChangeEO = eventSystem.Bind(eEventType.SkillLevelChange, OnSkillLevelChange);
        int capacity = Singleton<FishMgr>.Instance.GetCapacity();
        eventSystem.Fire(eEventType.FishCapacityChange, capacity, _maxCapacity);
    }

    private void OnDestroy()
    {
        transform.DOKill();
        EventSystem eventSystem = Singleton<EventSystem>.Instance;
        eventSystem.UnBind(_harvestFishEO);
        eventSystem.UnBind(_sellFishEO);
        eventSystem.UnBind(_skillLevelChangeEO);
    }

    private void Update()
    {
        BoatMove();
        // Counts the tip cooldown down once per frame, so the 300 set on a tip means 300 frames.
        if (_tipCount > 0)
        {
            _tipCount--;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other == null)
        {
            return;
        }
        
        if (other.CompareTag("Fish"))
        {
            FishBase fishBase = other.GetComponentInParent<FishBase>();
            int fishID = fishBase.GetId();
            // The id is recorded before the capacity checks so a fish that cannot be hooked now
            // remains a candidate for ChangeFish.
            _fishIdSet.Add(fishID);
            if (CheckCapacityFull())
            {
                return;
            }
            int fishBaseId = fishBase.GetFishId();
            int currentCapacity = Singleton<FishMgr>.Instance.GetCapacity();
            // A fish with no config entry skips this size check and can be hooked regardless of
            // size.
            if (Singleton<AutoConfig>.Instance.o_config_fish_map.TryGetValue(fishBaseId, out AutoConfig.o_config_fish config))
            {
                // A fish that would overfill the hold is skipped; the tip shows only when its
                // cooldown is idle.
                if (config.capacity + currentCapacity > _maxCapacity)
                {
                    if (_tipCount <= 0)
                    {
                        _tipCount = 300;
                        Singleton<CommonTipCtrl>.Instance.ShowTip("船舱容量不足!");
                    }
                    return;
                }
            }
            // Takes the first free rod below both the line count and the rod array length; a slot
            // is free when absent, null, or its fish has line index -1. With two lines and rod 0
            // busy, the fish goes on rod 1; with no free rod it just waits in the set.
            for (int i = 0; i < _boatLineCount && i < Rods.Length; i++)
            {
                if (!_currentFishMap.TryGetValue(i, out FishBase value) || value == null || value.GetBoatLineIndex() == -1)
                {
                    Round.gameObject.SetActive(true);
                    fishBase.ShowFishSlider();
                    fishBase.SetBoatLineIndex(i);
                    _currentFishMap[i] = fishBase;
                    
                    Transform rod = Rods[i];
                    rod.gameObject.SetActive(true);
                    Transform point = rod.Find("Point");
                    FishWorld.Instance.SetBoatLineInfo(i, point.transform, fishBase.transform);
                    return;
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other == null)
        {
            return;
        }

        if (other.CompareTag("Fish"))
        {
            FishBase fishBase = other.GetComponentInParent<FishBase>();
            int fishID = fishBase.GetId();
            if (_fishIdSet.Contains(fishID))
            {
                _fishIdSet.Remove(fishID);
            }

            if (_fishIdSet.Count == 0)
            {
                Round.gameObject.SetActive(false);
            }

            if (CheckCapacityFull())
            {
                Round.gameObject.SetActive(false);
            }
            
            // An unhooked fish has index -1, which is never a map key, so only a fish on a rod
            // frees its slot and lets ChangeFish offer the rod to another waiting fish.
            int index = fishBase.GetBoatLineIndex();
            
            if (_currentFishMap.ContainsKey(index))
            {
                _currentFishMap[index] = null;
                fishBase.HideFishSlider();
                fishBase.SetBoatLineIndex(-1);
                fishBase.HideBoatLine();
                ChangeFish();
            }
        }
    }

    public int GetAllPrice()
    {
        IDictionary<int, AutoConfig.o_config_fish> config = Singleton<AutoConfig>.Instance.o_config_fish_map;
        int allPrice = 0;
        // Sums config prices of the caught ids and skips ids missing from the config; two fish
        // priced 5 and one priced 8 give 18.
        foreach (int fishId in _harvestFishes)
        {
            if (config.TryGetValue(fishId, out AutoConfig.o_config_fish confFish))
            {
                allPrice += confFish.price;
            }
        }
        return allPrice;
    }
    
    public Transform GetHarvestPoint()
    {
        return HarvestPoint;
    }

    private bool CheckCapacityFull()
    {
        return Singleton<FishMgr>.Instance.GetCapacity() >= _maxCapacity;
    }

    private void OnHarvestFish(params object[] args)
    {
        // args carries the fish instance id, its config id and its rod index, in that order.
        int fishId = (int) args[0];
        _fishIdSet.Remove(fishId);
        if (_fishIdSet.Count == 0)
        {
            Round.gameObject.SetActive(false);
        }
        
        //检查还有没有收的位置
        int capacity = Singleton<FishMgr>.Instance.GetCapacity();
        int fishBaseId = (int) args[1];
        if (Singleton<AutoConfig>.Instance.o_config_fish_map.TryGetValue(fishBaseId, out AutoConfig.o_config_fish config))
        {
            // On overflow the tip ignores _tipCount and the method returns before the rod entry is
            // removed, so that slot stays in the map.
            if (config.capacity + capacity > _maxCapacity)
            {
                Singleton<CommonTipCtrl>.Instance.ShowTip("船舱容量不足!");
                return;
            }
        }
        int boatLineIndex = (int) args[2];
        _currentFishMap.Remove(boatLineIndex);
        
        if (Singleton<AutoConfig>.Instance.o_config_fish_map.TryGetValue(fishBaseId, out AutoConfig.o_config_fish confFish))
        {
            // With load 12, a size-2 fish and a maximum of 15, the new load is 14; a fish without
            // config adds nothing and is not recorded for sale.
            capacity += confFish.capacity;
            Singleton<FishMgr>.Instance.SetCapacity(capacity);
            _harvestFishes.Add(fishBaseId);
            Singleton<EventSystem>.Instance.Fire(eEventType.FishCapacityChange, capacity, _maxCapacity);
        }

        // The dip plays on each harvest that passes the capacity check, and ChangeFish then offers
        // the freed rod to a waiting fish.
        BoatSink();
        ChangeFish();
    }

    private void OnSellFish(params object[] args)
    {
        // The price is read before the list is cleared, and the same amount goes to both MoneyMgr
        // and FishGoldMgr.
        int price = GetAllPrice();
        Singleton<MoneyMgr>.Instance.AddGold(price);
        Singleton<FishMgr>.Instance.SetCapacity(0);
        _harvestFishes.Clear();
        Singleton<EventSystem>.Instance.Fire(eEventType.FishCapacityChange, 0, _maxCapacity);
        Singleton<FishGoldMgr>.Instance.AddFishGold(price);
    }

    private void OnSkillLevelChange(params object[] args)
    {
        //容量
        int capacityId = 3002;
        // Each stat is attr + add × level from the boat config; attr 15, add 2.5 and level 3 give
        // floor(22.5) = 22.
        if (Singleton<AutoConfig>.Instance.o_config_boat_map.TryGetValue(capacityId, out AutoConfig.o_config_boat capacityConfig) &&
            Singleton<StorageMgr>.Instance.sData.BoatLevel.TryGetValue(capacityId, out int capacityLevel))
        {
            _maxCapacity = Mathf.FloorToInt(capacityConfig.attr + capacityConfig.add * capacityLevel);
        }
        else
        {
            // Without a stored level only attr is used; without a config row TryGetValue leaves
            // capacityConfig null and the default 15 applies.
            _maxCapacity = capacityConfig == null ? 15 : Mathf.FloorToInt(capacityConfig.attr);
        }

        if (Singleton<UIManager>.Instance.GetSingletonUi(eUIType.FishView, out FishView fishView))
        {
            // Pushes the new maximum to an open FishView, since this method fires no capacity
            // event.
            fishView.SetMaxCapacity(_maxCapacity);
        }

        //渔线
        int boatLineId = 3003;
        if (Singleton<AutoConfig>.Instance.o_config_boat_map.TryGetValue(boatLineId, out AutoConfig.o_config_boat line) &&
            Singleton<StorageMgr>.Instance.sData.BoatLevel.TryGetValue(boatLineId, out int boatLineLevel))
        {
            _boatLineCount = Mathf.FloorToInt(line.attr + boatLineLevel * line.add);
        }
        else
        {
            // Same pattern as capacity, with a default of one line.
            _boatLineCount = line == null ? 1 : Mathf.FloorToInt(line.attr);
        }

        // Only activates rods; indexing Rods directly needs _boatLineCount to be no larger than
        // Rods.Length.
        for (int i = 0; i < _boatLineCount; i++)
        {
            Rods[i].gameObject.SetActive(true);
        }

        //速度
        int speedId = 3004;
        if (Singleton<AutoConfig>.Instance.o_config_boat_map.TryGetValue(speedId, out AutoConfig.o_config_boat speed) &&
            Singleton<StorageMgr>.Instance.sData.BoatLevel.TryGetValue(speedId, out int speedLevel))
        {
            // Speed keeps its fraction when a level exists but is floored in the fallback; the
            // default is 10.
            _speed = speed.attr + speedLevel * speed.add;
        }
        else
        {
            _speed = speed == null ? 10 : Mathf.FloorToInt(speed.attr);
        }

    }
    
    private void BoatMove()
    {
        // While the UI blocks input this returns before the velocity write, so the rigidbody keeps
        // whatever velocity it had.
        if (Singleton<PlayerMgr>.Instance.GetUiIgnore())
        {
            return;
        }
        
        FishCamera fishCamera = Camera.main.GetComponent<FishCamera>();
        Vector3 input = new Vector3();
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                _touchPoint = touch.position;
                fishCamera.SetFarCamera();
            }
            else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
            {
                _touchPoint = Vector2.zero;
                input = Vector3.zero;
                fishCamera.SetDefaultCamera();
            }
            else if (touch.phase == TouchPhase.Moved|| touch.phase == TouchPhase.Stationary)
            {
                // Direction is the drag from the touch-down point: from (100,100) to (130,140)
                // gives (30,40), which becomes world direction (0.6, 0, 0.8) after screen y maps
                // to z and normalizing, times _speed.
                input = touch.position - _touchPoint;
            }
        }
        
        // With no touch or on release, input is zero, so velocity is set to zero and the boat
        // stops.
        Vector3 moveVelocity = new Vector3(input.x, 0, input.y).normalized * _speed;
        _rigidbody.velocity = moveVelocity;
        // Facing only changes while moving, so the boat keeps its heading when stopped.
        if (moveVelocity != Vector3.zero)
        {
            transform.LookAt(transform.position + moveVelocity);
        }
    }

    private void ChangeFish()
    {
        // A full hold means nothing more can be hooked, so the ring is hidden.
        if (CheckCapacityFull())
        {
            Round.gameObject.SetActive(false);
            return;
        }
        
        // Hooks at most one waiting fish that fits the hold per call, then returns before the set
        // could be changed during enumeration.
        foreach (var fishId in _fishIdSet)
        {
            // A candidate must be known to FishMgr, not yet on a rod, and either lack a config
            // entry or fit in the remaining room.
            if (Singleton<FishMgr>.Instance.GetFish(fishId, out FishBase value)
                && value.GetBoatLineIndex() == -1
                && !(Singleton<AutoConfig>.Instance.o_config_fish_map.TryGetValue(value.GetFishId(), out AutoConfig.o_config_fish config)
                     && config.capacity + Singleton<FishMgr>.Instance.GetCapacity() > _maxCapacity))
            {
                for (int i = 0; i < _boatLineCount && i < Rods.Length; i++)
                {
                    if (!_currentFishMap.TryGetValue(i, out FishBase result) || result == null)
                    {
                        Round.gameObject.SetActive(true);
                        value.SetBoatLineIndex(i);
                        value.ShowFishSlider();
                        _currentFishMap[i] = value;
                        Transform rod = Rods[i];
                        rod.gameObject.SetActive(true);
                        Transform point = rod.Find("Point");
                        FishWorld.Instance.SetBoatLineInfo(i, point.transform, value.transform);
                        return;
                    }
                }
            }
        }
    }
    
    private void BoatSink()
    {
        // Moves world Y to -0.3 over 0.2 s and then back to 0, separately from the looping sway
        // rotation.
        transform.DOMoveY(-BoatShakeYOffset, BoatShakeYTime)
            .SetEase(Ease.InOutSine)
            .OnComplete(() =>
            {
                transform.DOMoveY(0, BoatShakeYTime)
                    .SetEase(Ease.InOutSine);
            });
    }
    
    /// <summary>
    /// Frames left before OnTriggerEnter may show the hold-full tip again; Update counts it down.
    /// </summary>
    private int _tipCount;
}
