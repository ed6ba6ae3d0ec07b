using System;
using DG.Tweening;
using MEvent;
using UnityEngine;

/// <summary>
/// Drives touch movement through a two-state machine (Idle, Move). It picks a clip from the
/// mounted, working and plant-stage flags, and handles the enhance, skin, vehicle and weapon
/// events.
/// </summary>
public class ScenePlayer : MonoBehaviour
{
    /// <summary>
    /// Units per second. Working gives 7 * 0.4 = 2.8 and mounted gives 7 * 1.5 = 10.5. OnUseMount
    /// refuses while working and OnPlayerDoAction dismounts, so the shown paths never combine the
    /// two.
    /// </summary>
    private readonly float Speed = 7;
    private readonly float MountSpeedAdd = 1.5f;
    private readonly float WorkingSlow = 0.4f;
    private readonly string SinkName = "ScenePlayer";
    private float turnSmoothTime = 0.1f;
    private readonly float EnhanceRange = 2.0f;
    private readonly int EnhanceDuration = 180;
	
    private string _currentDriveAni = "";

    [SerializeField]
    private Transform Tractor;

    [SerializeField]
    private Animation PlayerAnimation;

    [SerializeField]
    private Transform SowArea;

    [SerializeField]
    private Transform WateringArea;

    [SerializeField]
    private Transform HarvestArea;

    [SerializeField]
    private Transform SowProp;

    [SerializeField]
    private Transform WateringProp;

    [SerializeField]
    private Transform HarvestProp;

    [SerializeField]
    private Transform KnapsackProp;

    [SerializeField]
    private ParticleSystem EffectEnhance;

    [SerializeField]
    private ParticleSystem EffectEnhanceDelay;

    [SerializeField]
    private ParticleSystem WaterPartic;

    [SerializeField]
    private AudioClip sowAudio;

    [SerializeField]
    private AudioClip wateringAudio;

    [SerializeField]
    private AudioClip harvestAudio;
    
    [SerializeField]
    private AudioClip walkAudio;
    
    [SerializeField]
    private Transform MainRole;
    private CharacterController _controller;
    private GameStateMachine _stateMachine;

    private bool _working = false;
    private bool _useMount = false;
    private Vector2 _touchPoint = Vector2.zero;
    private EventObject _playerDoActionEO;
    private EventObject _plantChangeStageEO;
    private EventObject _playerExitAllPlantBlockEO;
    private EventObject _playerEnhanceEO;
    private EventObject _playerEnhanceOverEO;
    private EventObject _SelectSkinEO;
    private EventObject _SelectVehicleEO;
    private EventObject _SelectWeaponEO;

    private float turnSmoothVelocity;

    private bool _isShaking = false;

    private Transform _currentVehicle;

    private Transform _currentWeapon;
    private bool _enhanceLimit = false;
    private void Awake()
    {
        _controller = GetComponentInChildren<CharacterController>();

        _stateMachine = new GameStateMachine();
        _stateMachine.CreateSink(SinkName);

        StateMachineState idleState = _stateMachine.CreateNormalState(Enum.GetName(typeof(ePlayerState), ePlayerState.Idle), SinkName);
        idleState.SetCallbackAsMultiFunctions(OnEnterIdleState, OnExcuteIdleState, OnExitIdleState);
        // MovePlayer forces Idle or Move every frame. Each Play* helper returns early when its
        // clip is already playing, so repeated entries do not restart clips or sounds.
        idleState.SetStateCanReEnter(true);

        StateMachineState moveState = _stateMachine.CreateNormalState(Enum.GetName(typeof(ePlayerState), ePlayerState.Move), SinkName);
        moveState.SetCallbackAsMultiFunctions(OnEnterMoveState, OnExcuteMoveState, OnExitMoveState);
        moveState.SetStateCanReEnter(true);

        // Both states must exist before this call, and PlayerAnimation must already be assigned,
        // because entering Idle plays a clip.
        EnterIdleState();

        // Skin and weapon are applied in Awake. The vehicle waits for Start, where the event
        // bindings are also made.
        SelectSkin(Singleton<SkinMgr>.Instance.GetCurrentSkinId());
        SelectWeapon();
    }

    private void Start()
    {
        EventSystem eventSystem = Singleton<EventSystem>.Instance;
        _playerDoActionEO = eventSystem.Bind(eEventType.PlayerDoAction, OnPlayerDoAction);
        _plantChangeStageEO = eventSystem.Bind(eEventType.PlantChangeStage, OnPlantChangeStage);
        _playerExitAllPlantBlockEO = eventSystem.Bind(eEventType.PlayerExitAllPlantBlock, OnPlayerExitAllPlantBlock);
        _playerEnhanceEO =  eventSystem.Bind(eEventType.PlayerEnhance, OnPlayerEnhance);
        _playerEnhanceOverEO =  eventSystem.Bind(eEventType.PlayerEnhanceOver, OnPlayerEnhanceOver);
        _SelectSkinEO =  eventSystem.Bind(eEventType.SelectSkin, OnSelectSkin);
        _SelectVehicleEO =  eventSystem.Bind(eEventType.SelectVehicle, OnSelectVehicle);
        _SelectWeaponEO =  eventSystem.Bind(eEventType.SelectWeapon, OnSelectWeapon);
        InitVehicle();
    }

    private void Update()
    {
        _stateMachine.Update();
        MovePlayer();
    }

    /// <summary>
    /// Releases every handle bound in Start. It also kills both enhance timers, because their
    /// callbacks touch this object's particle systems.
    /// </summary>
    private void OnDestroy()
    {
        EventSystem eventSystem = Singleton<EventSystem>.Instance;
        eventSystem.UnBind(_playerDoActionEO);
        eventSystem.UnBind(_plantChangeStageEO);
        eventSystem.UnBind(_playerExitAllPlantBlockEO);
        eventSystem.UnBind(_playerEnhanceEO);
        eventSystem.UnBind(_playerEnhanceOverEO);
        eventSystem.UnBind(_SelectSkinEO);
        eventSystem.UnBind(_SelectVehicleEO);
        eventSystem.UnBind(_SelectWeaponEO);
        Singleton<TimerManager>.Instance.Kill(eTimerName.PlayerEffectStop, this);
        Singleton<TimerManager>.Instance.Kill(eTimerName.PlayerEnhanceDuration, this);
    }

    public void SimpleMove(Vector3 position, Vector3 lookPosition)
    {
        transform.position = position;
        transform.LookAt(lookPosition);
    }

    /// <summary>
    /// The move and the turn both take one second. The idle clip and the callback run only when the
    /// move tween completes.
    /// </summary>
    public void DOMove(Vector3 endValue, Vector3 lookAt, TweenCallback callback = null)
    {
        PlayWalkAni();
        transform.DOMove(endValue, 1).OnComplete(() =>
        {
            PlayIdleAni();
            callback?.Invoke();
        });
        transform.DODynamicLookAt(lookAt, 1);
    }

    public bool IsWorking()
    {
        return _working;
    }

    public bool IsUseMount()
    {
        return _useMount;
    }

    /// <summary>
    /// Ignored while working. Re-entering Idle switches between the walk-side and drive clips.
    /// </summary>
    public void OnUseMount()
    {
        if (_working)
        {
            return;
        }
        _useMount = !_useMount;
        Tractor.gameObject.SetActive(_useMount);
        EnterIdleState();
    }

    /// <summary>
    /// Works like a virtual stick: the heading is the current touch minus where the touch began.
    /// Example: a touch beginning at (100,100) and now at (130,60) gives (30,-40), normalized to
    /// (0.6, 0, -0.8) in x/z, so targetAngle = atan2(0.6, -0.8) ≈ 143.1°.
    /// </summary>
    private void MovePlayer()
    {
        // While blocked, the method returns before any state change, so the current state and clip
        // stay as they were.
        if (_enhanceLimit || !Singleton<PlayerMgr>.Instance.GetCanTouch() || Singleton<PlayerMgr>.Instance.GetUiIgnore())
        {
            _touchPoint = Vector3.zero;
            return;
        }
        Vector3 direction = Vector3.zero;

        if (Input.touchCount > 0)
        {
            // Only the first touch steers.
            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                _touchPoint = touch.position;
            }
            else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
            {
                _touchPoint = Vector3.zero;
                direction = Vector3.zero;
            }
            else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
            {
                direction = touch.position - _touchPoint;
            }
        }

        Vector3 direction3 = new Vector3(direction.x, 0, direction.y).normalized;
        // After normalizing, the magnitude is either 1 or 0, so this test only rejects "no drag".
        // Drag length never changes speed.
        if (direction3.magnitude > 0.1f)
        {
            float targetAngle = Mathf.Atan2(direction3.x, direction3.z) * Mathf.Rad2Deg;
            // Facing eases over turnSmoothTime, but moveDir uses targetAngle directly, so the
            // player travels along the drag before finishing the turn.
            float angle = Mathf.SmoothDampAngle(transform.eulerAngles.y, targetAngle, ref turnSmoothVelocity, turnSmoothTime);
            transform.rotation = Quaternion.Euler(0.0f, angle, 0.0f);

            Vector3 moveDir = Quaternion.Euler(0f, targetAngle, 0f) * Vector3.forward;
            float speed = Speed * (_working ? WorkingSlow : 1.0f) * (_useMount ? MountSpeedAdd : 1);
            // CharacterController.SimpleMove takes a velocity in units per second, applies gravity
            // and handles frame time itself.
            _controller.SimpleMove(moveDir * speed);
        }

        // Uses the raw direction, so the frame a touch begins (direction still zero) counts as
        // idle.
        if (direction == Vector3.zero)
        {
            EnterIdleState();
        }
        else
        {
            EnterMoveState();
        }
    }

    /// <summary>
    /// _working is set before EnterIdleState so OnEnterIdleState chooses the stage's work clip. A
    /// stage outside this switch leaves the areas as they were.
    /// </summary>
    private void OnPlayerDoAction(params object[] args)
    {
        AutoConfig.ePlantStage plantStage = Singleton<WorldMgr>.Instance.GetCurrentPlantStage();

        _working = true;
        EnterIdleState();

        switch (plantStage)
        {
            case AutoConfig.ePlantStage.Empty:
                SowArea.gameObject.SetActive(true);
                WateringArea.gameObject.SetActive(false);
                HarvestArea.gameObject.SetActive(false);
                break;
            case AutoConfig.ePlantStage.Sprout:
            case AutoConfig.ePlantStage.Leaf:
                SowArea.gameObject.SetActive(false);
                WateringArea.gameObject.SetActive(true);
                HarvestArea.gameObject.SetActive(false);
                break;
            case AutoConfig.ePlantStage.Mature:
                SowArea.gameObject.SetActive(false);
                WateringArea.gameObject.SetActive(false);
                HarvestArea.gameObject.SetActive(true);
                break;
        }

        // 下田自动下马
        _useMount = false;
        Tractor.gameObject.SetActive(false);
    }

    /// <summary>
    /// args[0] must be a boxed int union id. Work ends only when the block under the player belongs
    /// to that union. Otherwise the event is ignored.
    /// </summary>
    private void OnPlantChangeStage(params object[] args)
    {
        int blockIndex = GameUtils.GetBlockIndex(transform.position);
        if (!Singleton<WorldMgr>.Instance.GetPlantUnionBlockById(blockIndex, out PlantUnionBlock plantUnionBlock))
        {
            return;
        }

        int unionId = (int)args[0];
        if (unionId != plantUnionBlock.GetUnionId())
        {
            return;
        }

        _working = false;
        SowArea.gameObject.SetActive(false);
        WateringArea.gameObject.SetActive(false);
        HarvestArea.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ends work and hides every work area without checking the stage.
    /// </summary>
    private void OnPlayerExitAllPlantBlock(params object[] args)
    {
        _working = false;
        SowArea.gameObject.SetActive(false);
        WateringArea.gameObject.SetActive(false);
        HarvestArea.gameObject.SetActive(false);
    }

    private void EnterIdleState()
    {
        _stateMachine.ChangeStateForce(Enum.GetName(typeof(ePlayerState), ePlayerState.Idle));
    }
    private void EnterMoveState()
    {
        _stateMachine.ChangeStateForce(Enum.GetName(typeof(ePlayerState), ePlayerState.Move));

        // 新手-首次移动
        TDGAScript.TrackNewer("新手-进入游戏-首次移动", "首次移动", StorageMgr.USER_START_MOVE);
    }

/// <summary>
/// Checks working first, then mounted, then the plant stage. A stage outside the switch plays no
/// clip.
/// </summary>
private void OnEnterIdleState(string stateName)
{
    if (!_working)
    {
        if (!_useMount)
        {
            PlayIdleAni();
        }
        else
        {
            PlayDriveAni();
            Animation anim = Tractor.GetComponentInChildren<Animation>();
            if (anim != null)
            {
                anim.Play("idle");
            }
        }
    }
    else
    {
        AutoConfig.ePlantStage plantStage = Singleton<WorldMgr>.Instance.GetCurrentPlantStage();
        switch (plantStage)
        {
            case AutoConfig.ePlantStage.Empty:
                PlaySowStandAni();
                break;
            case AutoConfig.ePlantStage.Sprout:
            case AutoConfig.ePlantStage.Leaf:
                PlayWateringStandAni();
                break;
            case AutoConfig.ePlantStage.Mature:
                PlayHarvestStandAni();
                break;
        }
    }
}

    private void OnExcuteIdleState(string stateName)
    {

    }

    private void OnExitIdleState(string stateName)
    {

    }

/// <summary>
/// Mirrors OnEnterIdleState using the moving variants of each clip.
/// </summary>
private void OnEnterMoveState(string stateName)
{
    if (!_working)
    {
        if (!_useMount)
        {
            PlayWalkAni();
        }
        else
        {
            PlayDriveAni();
            Animation anim = Tractor.GetComponentInChildren<Animation>();
            if (anim != null)
            {
                anim.Play("walk");
            }
        }
    }
    else
    {
        AutoConfig.ePlantStage plantStage = Singleton<WorldMgr>.Instance.GetCurrentPlantStage();
        switch (plantStage)
        {
            case AutoConfig.ePlantStage.Empty:
                PlaySowMoveAni();
                break;
            case AutoConfig.ePlantStage.Sprout:
            case AutoConfig.ePlantStage.Leaf:
                PlayWateringMoveAni();
                break;
            case AutoConfig.ePlantStage.Mature:
                PlayHarvestMoveAni();
                break;
        }
    }
}

    private void OnExcuteMoveState(string stateName)
    {

    }

    private void OnExitMoveState(string stateName)
    {

    }

    private void OnEnterWorkState(string stateName)
    {

    }

    private void OnExcuteWorkState(string stateName)
    {

    }

    private void OnExitWorkState(string stateName)
    {

    }

    private void HideAllProps()
    {
        SowProp.gameObject.SetActive(false);
        WateringProp.gameObject.SetActive(false);
        HarvestProp.gameObject.SetActive(false);
        KnapsackProp.gameObject.SetActive(false);
        WaterPartic.gameObject.SetActive(false);
    }

    private void ShowSowProps()
    {
        SowProp.gameObject.SetActive(true);
        KnapsackProp.gameObject.SetActive(true);
    }

    private void ShowWateringProps()
    {
        WateringProp.gameObject.SetActive(true);
        WaterPartic.gameObject.SetActive(true);
    }

    private void ShowHarvestProps()
    {
        HarvestProp.gameObject.SetActive(true);
        KnapsackProp.gameObject.SetActive(true);
    }

    /// <summary>
    /// The enhance clip is never cut off by idle.
    /// </summary>
    private void PlayIdleAni()
    {
        if (PlayerAnimation.IsPlaying("idle0"))
        {
            return;
        }
        if (PlayerAnimation.IsPlaying("enhance")) //强化时不播放
        {
            return;
        }
        HideAllProps();
        PlayerAnimation.Play("idle0");
    }

    private void PlayOtherIdleAni()
    {
        // Random.Range with ints excludes the max, so one of idle0, idle1 or idle2 is queued after
        // the current clip.
        int ranInt = UnityEngine.Random.Range(0, 3);
        HideAllProps();
        PlayerAnimation.PlayQueued("idle" + ranInt);
    }

    private void PlayWalkAni()
    {
        if (PlayerAnimation.IsPlaying("walk"))
        {
            return;
        }
        HideAllProps();
        PlayerAnimation.Play("walk");
    }

    /// <summary>
    /// The sound plays only when the clip actually starts, because of the early return. This
    /// applies to all six work helpers.
    /// </summary>
    private void PlaySowStandAni()
    {
        if (PlayerAnimation.IsPlaying("sow0"))
        {
            return;
        }
        HideAllProps();
        ShowSowProps();
        PlayerAnimation.Play("sow0");

        Singleton<AudioMgr>.Instance.PlayOneSound(sowAudio);
    }

    private void PlaySowMoveAni()
    {
        if (PlayerAnimation.IsPlaying("sow1"))
        {
            return;
        }
        HideAllProps();
        ShowSowProps();
        PlayerAnimation.Play("sow1");

        Singleton<AudioMgr>.Instance.PlayOneSound(sowAudio);
    }

    private void PlayWateringStandAni()
    {
        if (PlayerAnimation.IsPlaying("watering0"))
        {
            return;
        }
        HideAllProps();
        ShowWateringProps();
        PlayerAnimation.Play("watering0");

        Singleton<AudioMgr>.Instance.PlayOneSound(wateringAudio);
    }

    private void PlayWateringMoveAni()
    {
        if (PlayerAnimation.IsPlaying("watering2"))
        {
            return;
        }
        HideAllProps();
        ShowWateringProps();
        PlayerAnimation.Play("watering2");

        Singleton<AudioMgr>.Instance.PlayOneSound(wateringAudio);
    }

    private void PlayHarvestStandAni()
    {
        if (PlayerAnimation.IsPlaying("harvest0"))
        {
            return;
        }
        HideAllProps();
        ShowHarvestProps();
        PlayerAnimation.Play("harvest0");

        Singleton<AudioMgr>.Instance.PlayOneSound(harvestAudio);
    }

    private void PlayHarvestMoveAni()
    {
        if (PlayerAnimation.IsPlaying("harvest2"))
        {
            return;
        }
        HideAllProps();
        ShowHarvestProps();
        PlayerAnimation.Play("harvest2");

        Singleton<AudioMgr>.Instance.PlayOneSound(harvestAudio);
    }

    public void PlayShakeAni()
    {
        // Props are hidden even when shake0 is already playing.
        HideAllProps();
        if (PlayerAnimation.IsPlaying("shake0"))
        {
            return;
        }
        // The first call plays shake0 with shake1 queued. Calls after that, until PlayShakeEndAni,
        // restart only shake1.
        if (!_isShaking)
        {
            _isShaking = true;
            PlayerAnimation.Play("shake0");
            PlayerAnimation.PlayQueued("shake1");
        }
        else
        {
            // 只会重新播放剩余时间的动画
			// 动画播放时间确定拍打果实时机
            PlayerAnimation.Play("shake1");
        }
    }

    public void PlayShakeEndAni()
    {
        PlayerAnimation.PlayQueued("shake2");
        _isShaking = false;
    }

    /// <summary>
    /// _currentDriveAni stays empty until SelectVehicle copies driveAni from the vehicle config.
    /// </summary>
    private void PlayDriveAni()
    {
        HideAllProps();
        
        Debug.Log(_currentDriveAni);
        PlayerAnimation.Play(_currentDriveAni);
    }

    /// <summary>
    /// 强化时间开始
    /// </summary>
    private void OnPlayerEnhance(params object[] args)
    {
        //调大碰撞体
        HarvestProp.localScale = Vector3.one * EnhanceRange;
        // EnhanceRange 2.0 doubles each axis of the harvest area and prop (eight times the
        // volume). The weapon is parented under HarvestProp, so it scales as well.
        HarvestArea.localScale = Vector3.one * EnhanceRange;

        PlayEnhanceAni();
    }

    private void OnPlayerEnhanceOver(params object[] args)
    {
        //还原碰撞体
        HarvestProp.localScale = Vector3.one;
        // Resets to exactly Vector3.one, not to any earlier scale.
        HarvestArea.localScale = Vector3.one;
    }

    private void OnSelectSkin(params object[] args)
    {
        int skinId = (int)args[0];
        SelectSkin(skinId);
    }

    /// <summary>
    /// Dismounts first, so the tractor is hidden and the clip re-chosen before the vehicle is
    /// swapped.
    /// </summary>
    private void OnSelectVehicle(params object[] args)
    {
        int vehicleId = (int)args[0];
        if (_useMount)
        {
            OnUseMount();
        }
        SelectVehicle(vehicleId);
    }

    private void OnSelectWeapon(params object[] args)
    {
        int weaponId = (int)args[0];
        SelectWeapon(weaponId);
    }

    /// <summary>
    /// An unknown id or a missing material leaves the current material. Assigning .material gives
    /// this renderer its own material instance.
    /// </summary>
    private void SelectSkin(int skinId)
    {
        if (!Singleton<AutoConfig>.Instance.o_config_skinShop_map.TryGetValue(skinId, out AutoConfig.o_config_skinShop data))
        {
            return;
        }

        Material material = AssetBundleMgr.LoadRes<Material>(AssetBundlePath.Skin, data.skin);
        if (material != null)
        {
            MainRole.GetComponent<SkinnedMeshRenderer>().material = material;
        }
    }

    /// <summary>
    /// An unknown id keeps the current vehicle. Otherwise the old one is destroyed, and the new
    /// instance takes Tractor-local placement because worldPositionStays is false. The bundle is
    /// disposed after the instance is made.
    /// </summary>
    private void SelectVehicle(int vehicleId)
    {
        if (!Singleton<AutoConfig>.Instance.o_config_vehicleShop_map.TryGetValue(vehicleId, out AutoConfig.o_config_vehicleShop data))
        {
            return;
        }

        if (_currentVehicle != null)
        {
            Destroy(_currentVehicle.gameObject);
        }

        _currentDriveAni = data.driveAni;

        GameObject asset = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.Vehicle, data.vehicle);
        GameObject obj = Instantiate(asset);
        _currentVehicle = obj.transform;
        obj.transform.SetParent(Tractor, false);

        AssetBundleMgr.DisposeAsset(AssetBundlePath.Vehicle);
    }

    /// <summary>
    /// The old weapon is destroyed before loading, so a missing asset leaves no weapon at all.
    /// </summary>
    private void SelectWeapon(int weaponId)
    {
        if (!Singleton<AutoConfig>.Instance.o_config_weaponShop_map.TryGetValue(weaponId, out AutoConfig.o_config_weaponShop data))
        {
            return;
        }

        if (_currentWeapon != null)
        {
            Destroy(_currentWeapon.gameObject);
        }

        GameObject asset = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.Weapon, data.weapon);
        if (asset == null)
        {
            return;
        }

        GameObject obj = Instantiate(asset);
        obj.transform.SetParent(HarvestProp, false);
        obj.transform.localPosition = Vector3.zero;
        _currentWeapon = obj.transform;
    }

    /// <summary>
    /// Killing each timer before launching it means a repeat enhance restarts the timers rather
    /// than stacking them.
    /// </summary>
    private void PlayEnhanceAni()
    {
        if (PlayerAnimation.IsPlaying("enhance"))
        {
            return;
        }

        HideAllProps();

        PlayerAnimation.Play("enhance");

        EffectEnhance.gameObject.SetActive(true);
        EffectEnhance.Play(true);

        // Locks movement until the first timer fires, which also swaps to the lingering effect and
        // tells PlayerMgr the clip is over.
        _enhanceLimit = true;
        int delay = TimeUtils.GetTimerDelay(2);
        Singleton<TimerManager>.Instance.Kill(eTimerName.PlayerEffectStop, this);
        Singleton<TimerManager>.Instance.Launch(eTimerName.PlayerEffectStop, delay, 1, 1, this, (object[] t)=>
        {
            _enhanceLimit = false;
            EffectEnhance.Stop(true);
            EffectEnhance.gameObject.SetActive(false);
            EffectEnhanceDelay.gameObject.SetActive(true);
            EffectEnhanceDelay.Play(true);
            //停止收获动画
            Singleton<PlayerMgr>.Instance.OnPlayEnhanceAniEnd();
        });

        // The second timer only stops the lingering effect. The harvest scale is restored by the
        // PlayerEnhanceOver event, not here.
        int delay2 = TimeUtils.GetTimerDelay(EnhanceDuration);
        Singleton<TimerManager>.Instance.Kill(eTimerName.PlayerEnhanceDuration, this);
        Singleton<TimerManager>.Instance.Launch(eTimerName.PlayerEnhanceDuration, delay2, 1, 1, this, (object[] t) =>
        {
            EffectEnhanceDelay.Stop(true);
            EffectEnhanceDelay.gameObject.SetActive(false);
        });
    }

    private void SelectWeapon()
    {
        int weaponId = Singleton<WeaponMgr>.Instance.GetCurrentWeaponId();
        SelectWeapon(weaponId);
    }

    private void InitVehicle()
    {
        int vehicleId = Singleton<VehicleMgr>.Instance.GetCurrentVehicleId();
        // -1 means no vehicle is selected.
        if (vehicleId != -1)
        {
            SelectVehicle(vehicleId);
        }
    }

    
}
