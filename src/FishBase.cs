/*
 * Drives one fish that wanders inside its parent FishPoint's circle and is caught when a pooled
 * progress slider fills. Awake registers it with FishMgr to get an id. Start loads speed and price
 * from the fish config and hook strength from the boat entry keyed 3001, then starts a
 * self-rescheduling think timer that picks new targets. While the slider is shown, FixedUpdate
 * fills it; when it is full, movement stops and a BezierMove component is added. SetHarvest
 * unregisters and destroys the fish, and OnDestroy returns the slider and kills timers and the
 * event binding.
 */
using static AutoConfig;
using DG.Tweening;
using System;
using UnityEngine;

public class FishBase : MonoBehaviour
{
    private float _speed = 1;
    private float _hookSpeed = 1;
    private float _moveTime = 3;
    private int _objId; //实例ID
    private int _fishId; //配表ID
    private float _price;
    private FishSlider _slider = null;
    private float _hookBase; //捕获进度基础值
    private float _configHook;
    private float _configHookAdd;
    private int _hookLevel;
    private bool _turn = false;
    private bool _harvest = false;
    private int _boatLineIndex = -1;
    private MEvent.EventObject _skillLevelChangeEO;
    private Vector3 _targetPosition;
    private bool _isHook;
    private BoatLine _line;

    private void Awake()
    {
        // Awake runs during Instantiate, so the id is already assigned when FishPoint.CreateFish
        // reads GetId right after creating the fish.
        Singleton<FishMgr>.Instance.RegisterFish(this);
    }

    private void Start()
    {
        // If the config is missing, the field defaults stay: speeds of 1, a price of 0 and a
        // _hookBase of 0, so the slider gains nothing per step.
        if (Singleton<AutoConfig>.Instance.o_config_fish_map.TryGetValue(_fishId, out var config))
        {
            _speed = config.speed;
            _hookSpeed = config.hookSpeed;
            // Scaled by fixedDeltaTime because OnSliderMove adds it once per FixedUpdate.
            _hookBase = 1 / config.hook * Time.fixedDeltaTime;
            _price = config.price;
        }

        if (Singleton<AutoConfig>.Instance.o_config_boat_map.TryGetValue(3001, out var hookConfig))
        {
            _configHook = hookConfig.attr;
            _configHookAdd = hookConfig.add;
        }

        // OnSkillLevelChange keeps this level in sync later, when BoatDialogItem fires
        // SkillLevelChange after an upgrade.
        if (!Singleton<StorageMgr>.Instance.sData.BoatLevel.TryGetValue(3001, out _hookLevel))
        {
            _hookLevel = 0;
        }

        _skillLevelChangeEO = Singleton<MEvent.EventSystem>.Instance.Bind(eEventType.SkillLevelChange, OnSkillLevelChange);
        StartThink();
    }


    private void Update()
    {
        if (_harvest)
        {
            return;
        }

        OnFishMove();
    }

    private void FixedUpdate()
    {
        OnSliderMove();
    }

    private void OnDestroy()
    {
        DestroyFishSlider();
        Singleton<MEvent.EventSystem>.Instance.UnBind(_skillLevelChangeEO);
        Singleton<TimerManager>.Instance.Kill(eTimerName.FishAccelerate, this);
        Singleton<TimerManager>.Instance.Kill(eTimerName.FishThink, this);
    }

    public void SetId(int id)
    {
        _objId = id;
    }

    public int GetId()
    {
        return _objId;
    }

    public void SetFishId(int id)
    {
        _fishId = id;
    }

    public int GetFishId()
    {
        return _fishId;
    }

    /// <summary>
    /// This method is also the FishThink timer's own callback, so each run picks a new target and
    /// schedules the next run; the chain ends only when OnDestroy kills the timer.
    /// </summary>
    private void StartThink(params object[] args)
    {
        var parent = transform.parent;
        var fishPoint = parent.GetComponent<FishPoint>();
        // The target is a random point within Range of the parent, on its horizontal plane; the
        // parent must carry a FishPoint component.
        var circlePoint = UnityEngine.Random.insideUnitCircle * fishPoint.GetRange();
        _targetPosition = parent.position + new Vector3(circlePoint.x, 0, circlePoint.y);

        // The wait is random, between 1 and the target's distance from the centre divided by
        // _hookSpeed.
        var delay = TimeUtils.GetTimerDelay(UnityEngine.Random.Range(1, circlePoint.magnitude / _hookSpeed));
        // Killing first leaves a single pending think timer even when this runs while one is still
        // scheduled.
        Singleton<TimerManager>.Instance.Kill(eTimerName.FishThink, this);
        Singleton<TimerManager>.Instance.Launch(eTimerName.FishThink, delay, 1, 1, this, StartThink);

        Accelerate();
    }


    public void Accelerate()
    {
        // Each new target gives a burst at _hookSpeed; the FishAccelerate timer clears _turn after
        // a 1.5 delay, and relaunching it restarts that window.
        _turn = true;
        Singleton<TimerManager>.Instance.Kill(eTimerName.FishAccelerate, this);
        Singleton<TimerManager>.Instance.Launch(eTimerName.FishAccelerate, TimeUtils.GetTimerDelay(1.5f), 1, 1, this,
                                            (_) =>
                                            {
                                                _turn = false;
                                            }
        );
    }

    public void ShowFishSlider()
    {
        _isHook = true;
        // A slider kept from an earlier hook is reused; otherwise one is rented from the pool and
        // placed on the lower UI layer.
        if (_slider != null)
        {
            _slider.SetGold(_price);
            _slider.gameObject.SetActive(true);
        }
        else
        {
            if (Singleton<PoolMgr>.Instance.GetPool(ePoolName.FishSlider, out var pool))
            {
                _slider = pool.RentObject<FishSlider>();
                _slider.SetGold(_price);
                Singleton<UIManager>.Instance.AddLowerLayer(_slider.transform, Vector3.zero);
            }
        }
    }

    public void HideFishSlider()
    {
        // Hiding keeps the rented slider but resets its progress, so the next hook starts from 0%.
        _isHook = false;
        if (_slider != null)
        {
            _slider.ResetValue();
            _slider.gameObject.SetActive(false);
        }
    }

    public void SetBoatLineIndex(int index)
    {
        _boatLineIndex = index;
    }

    public int GetBoatLineIndex()
    {
        return _boatLineIndex;
    }

    public void SetHarvest()
    {
        // Destroy takes effect at the end of the frame, so the event below still fires; FishPoint
        // uses its first argument to drop the fish from its list.
        Singleton<FishMgr>.Instance.UnRegisterFish(_objId);
        Destroy(gameObject);
        Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.HarvestFish, _objId, _fishId, _boatLineIndex);
    }

    private void OnFishMove()
    {
        var dir = _targetPosition - transform.position;
        // _hookSpeed applies both while accelerating and while hooked; there is no arrival check,
        // so the fish keeps moving until StartThink picks a new target.
        var speed = _turn || _isHook ? _hookSpeed : _speed;
        var newPos = dir.normalized * speed;
        var move = newPos * Time.deltaTime;
        transform.localPosition += move;
        transform.LookAt(transform.position + newPos);
    }

    private void OnSliderMove()
    {
        if (_slider == null)
        {
            return;
        }

        if (!_slider.gameObject.activeSelf)
        {
            return;
        }

        // The slider lives on the UI layer, so each step it is moved to the fish's screen point.
        _slider.transform.position = Camera.main.WorldToScreenPoint(transform.position);

        // Progress per fixed step is _hookBase times (attr + add × level) of entry 3001: for
        // example, _hookBase 0.01, attr 1, add 0.5 and level 2 give 0.02, so 50 steps fill the
        // slider.
        if (_slider.AddValue(_hookBase * (_configHook + _configHookAdd * _hookLevel)))
        {
            // Once the slider is full, _harvest stops OnFishMove, the collider is disabled and the
            // slider goes back to the pool, so later OnSliderMove calls return early.
            _harvest = true;
            GetComponentInChildren<BoxCollider>().enabled = false;
            DestroyFishSlider();
            gameObject.AddComponent<BezierMove>();
        }
    }

    /// <summary>
    /// Re-reads only the 3001 level; a missing entry counts as 0.
    /// </summary>
    private void OnSkillLevelChange(params object[] args)
    {
        if (!Singleton<StorageMgr>.Instance.sData.BoatLevel.TryGetValue(3001, out _hookLevel))
        {
            _hookLevel = 0;
        }
    }

    public void SetBoatLine(BoatLine line)
    {
        _line = line;
    }

    public BoatLine GetBoatLine()
    {
        return _line;
    }

    public void HideBoatLine()
    {
        if (_line == null)
        {
            return;
        }

        // The line object is only deactivated here and the reference dropped; it is not given back
        // to a pool.
        _line.gameObject.SetActive(false);
        _line = null;
    }

    private void DestroyFishSlider()
    {
        // The reference is cleared only when the pool is found; otherwise the slider is kept.
        if (_slider != null)
        {
            if (Singleton<PoolMgr>.Instance.GetPool(ePoolName.FishSlider, out var pool))
            {
                pool.GiveBackObject(_slider);
                _slider = null;
            }
        }
    }
}
