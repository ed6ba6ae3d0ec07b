/*
 * Drives an NPC farmer, bound to one warehouse and one plant block, through an Idle, Move and Work
 * state machine that Update ticks. Idle waits until the warehouse can take the carried item and
 * the block is not changing stage, then switches to Move. Move sends the NavMeshAgent to the bound
 * block, or to the warehouse to deposit once the backpack holds 50 or more. Work steers toward
 * empty dirt while playing a stage-matching animation, and goes back to Move when the backpack
 * fills or no dirt remains. A billboard appears in Idle when the warehouse is full.
 */
using System;
using static AutoConfig;
using DG.Tweening;
using MEvent;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;

/// <summary>
///NPC农夫
/// </summary>
public class SceneFarmer : MonoBehaviour
{
    // 对应仓库Id
    private int _warehouseIndex = -1;

    [SerializeField] private Transform ActionArea;
    [SerializeField] private Transform SowProp;
    [SerializeField] private Transform WateringProp;
    [SerializeField] private Transform HarvestProp;
    [SerializeField] private Transform KnapsackProp;
    [SerializeField] private Animation PlayerAnimation;
    [SerializeField] private ParticleSystem WaterPartic;
    [SerializeField] private Transform Backpack;

    //状态机
    private GameStateMachine _stateMachine;
    private NavMeshAgent _agent;

    private int _id;
    // 绑定的地块的Index
    private int _bindBlockIndex;
    private PlantUnionBlock _bindBlock;

    //携带的对应商品的id
    private int _carryItemId = -1;
    /// <summary>
    /// Count for _carryItemId, where -1 means empty. AddItem can push it past CarryLimitNum,
    /// because only the &gt;= check in CheckBackpackFull reacts to it.
    /// </summary>
    private int _carryItemNum = 0;

    // 背包可携带最大数量
    private readonly int CarryLimitNum = 50;
    /// <summary>
    /// Base speed for trips between block and warehouse, scaled by the farmer's percentage bonus in
    /// OnEnterMoveState. WorkSpeed is used instead while stepping between dirt tiles.
    /// </summary>
    private readonly float MoveSpeed = 2.0f;
    private readonly float WorkSpeed = 1.0f;
    private readonly float SlowMult = 0.3f;
    private readonly float TurnTime = 0.2f;
    /// <summary>
    /// Name of the single sink that all three states are created in.
    /// </summary>
    private readonly string SinkName = "SceneFarmer";


    private EventObject _warehouseItemGivePlayerEO;
    private EventObject _warehouseUpgradeEO;
    private FarmerBillboard _farmerBillboard;

    private Vector3 _targetPosition;
    /// <summary>
    /// Set on entering Move to record whether the trip targets the warehouse. MoveComplete reads it
    /// to choose between depositing and working.
    /// </summary>
    private bool _isBack;
    private DirtBlock _targetDirt;

    private struct Pos2
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// Supplies the id, warehouse index and block index that every state reads. It has to run
    /// before the first Update, since Idle uses these indexes immediately.
    /// </summary>
    public void OnInit(int id, int warehouseId, int blockIndex)
    {
        _id = id;
        _warehouseIndex = warehouseId;
        _bindBlockIndex = blockIndex;
    }

    /// <summary>
    /// Builds the state machine before Start. Each state is registered under its eFarmerState enum
    /// name, and that same string is what ChangeState receives later.
    /// </summary>
    private void Awake()
    {
        _agent = GetComponent<NavMeshAgent>();

        _stateMachine = new GameStateMachine();
        _stateMachine.CreateSink(SinkName);

        var normalStateIdle = _stateMachine.CreateNormalState(
            Enum.GetName(typeof(eFarmerState), eFarmerState.Idle), SinkName);
        normalStateIdle.SetCallbackAsMultiFunctions(OnEnterIdleState, OnExcuteIdleState, OnExitIdleState);
        normalStateIdle.SetStateCanReEnter(true);

        var normalStateMove = _stateMachine.CreateNormalState(
            Enum.GetName(typeof(eFarmerState), eFarmerState.Move), SinkName);
        normalStateMove.SetCallbackAsMultiFunctions(OnEnterMoveState, OnExcuteMoveState, OnExitMoveState);
        normalStateMove.SetStateCanReEnter(true);

        var normalStateWork = _stateMachine.CreateNormalState(
            Enum.GetName(typeof(eFarmerState), eFarmerState.Work), SinkName);
        normalStateWork.SetCallbackAsMultiFunctions(OnEnterWorkState, OnExcuteWorkState, OnExitWorkState);
        normalStateWork.SetStateCanReEnter(true);
    }

    private void Start()
    {
        _agent.enabled = true;
        // Idle is forced on start. The event bindings are kept so OnDestroy can release them.
        _stateMachine.ChangeStateForce(Enum.GetName(typeof(eFarmerState), eFarmerState.Idle));


        _warehouseItemGivePlayerEO =
            Singleton<MEvent.EventSystem>.Instance.Bind(eEventType.WarehouseItemGivePlayer, OnWarehouseItemGivePlayer);
        _warehouseUpgradeEO = Singleton<MEvent.EventSystem>.Instance.Bind(eEventType.WarehouseUpgrade, OnWarehouseUpgrade);
    }

    private void Update()
    {
        _stateMachine.Update();
    }

    private void OnDestroy()
    {
        // Stops DOTween tweens on this transform and unbinds both events, so the destroyed farmer
        // gets no further callbacks.
        transform.DOKill();
        Singleton<MEvent.EventSystem>.Instance.UnBind(_warehouseItemGivePlayerEO);
        Singleton<MEvent.EventSystem>.Instance.UnBind(_warehouseUpgradeEO);
    }

    /// <summary>
    /// Starts a new stack when empty or adds to a matching one. A different id has no effect:
    /// carrying 10 of id 3, AddItem(4, 5) still leaves 10 of id 3.
    /// </summary>
    public void AddItem(int id, int num)
    {
        if (_carryItemId == -1)
        {
            _carryItemId = id;
            _carryItemNum = num;
        }
        else if (_carryItemId == id)
        {
            _carryItemNum += num;
        }
    }

    public int GetId()
    {
        return _id;
    }

    private void OnWarehouseItemGivePlayer(params object[] args)
    {
        // args[0] is the warehouse index, and events for other warehouses are ignored. Items
        // leaving this warehouse hide the full-warehouse billboard.
        int warehouseIndex = (int)args[0];
        if (_warehouseIndex != warehouseIndex)
        {
            return;
        }

        if (_farmerBillboard != null)
        {
            _farmerBillboard.gameObject.SetActive(false);
        }
    }

    private void OnWarehouseUpgrade(params object[] args)
    {
        // Same filter as above. An upgrade also hides the billboard, which Idle shows again on its
        // next entry if the warehouse is still full.
        int warehouseIndex = (int)args[0];
        if (_warehouseIndex != warehouseIndex)
        {
            return;
        }

        if (_farmerBillboard != null)
        {
            _farmerBillboard.gameObject.SetActive(false);
        }
    }
    private void OnEnterIdleState(string stateName)
    {
        // 如果满了
        if (Singleton<MoneyMgr>.Instance.CheckWarehouseFull(_warehouseIndex, _carryItemId))
        {
            // The billboard is created once, on the first full-warehouse Idle entry. It is placed
            // under BillboardView when that UI exists and given this transform to attach to. If
            // the prefab fails to load, the method returns before the idle animation plays.
            if(_farmerBillboard == null){
                var billboardPrefab = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.UIComponent, "FarmerBillboard");
                if(billboardPrefab == null){
                    return;
                }
                var go = GameObject.Instantiate(billboardPrefab);
                if(Singleton<UIManager>.Instance.GetSingletonUi<BillboardView>(eUIType.BillboardView, out var view)){
                    go.transform.SetParent(view.transform, false);
                }
                _farmerBillboard = go.GetComponent<FarmerBillboard>();
                _farmerBillboard.SetAttachObj(transform);
            }
            _farmerBillboard.gameObject.SetActive(true);
        }

        PlayIdleAni();
    }

    private void OnExcuteIdleState(string stateName)
    {
        // 如果满了不能再塞东西，就 idle
        if (Singleton<MoneyMgr>.Instance.CheckWarehouseFull(_warehouseIndex, _carryItemId))
            return;

        if (_bindBlock != null && _bindBlock.IsChangeStage())
            return;

        if (SearchPlantBlock())
        {
            _stateMachine.ChangeState(Enum.GetName(typeof(eFarmerState), eFarmerState.Move));
        }
    }

    private void OnExitIdleState(string stateName)
    {
    }

    private bool CheckBackpackFull()
    {
        return _carryItemNum >= CarryLimitNum;
    }

    private bool SearchPlantBlock()
    {
        // Besides returning whether the bound index is a plant block, this fills _bindBlock
        // through the out argument, which Move and Work depend on.
        if (Singleton<WorldMgr>.Instance.GetBlock(_bindBlockIndex, out var block) && block.IsPlantBlock())
        {
            return Singleton<WorldMgr>.Instance.GetPlantUnionBlockById(block.GetIndex(), out _bindBlock);
        }

        return false;
    }

    private void OnEnterMoveState(string stateName)
    {
        // add is a percentage bonus: with add 25, speed is 2.0 * 125 / 100 = 2.5.
        var add = Singleton<FarmerMgr>.Instance.GetFarmerSpeedAdd(_id);
        if (CheckBackpackFull())
        {
            KnapsackProp.gameObject.SetActive(true);
            Backpack.gameObject.SetActive(true);
            // 如果仓库没满就回仓库
            if (!Singleton<MoneyMgr>.Instance.CheckWarehouseFull(_warehouseIndex, _carryItemId))
            {
                _isBack = true;
                var (x, y) = GameUtils.GetBlockXY(_warehouseIndex);
                if (GameUtils.GetBlockPosition(x, y, out var pos))
                {
                    // Lifts the target 1.2 units above the block position. The same offset is used
                    // for the plant block below.
                    pos.y += 1.2f;
                }

                _agent.destination = pos;
                _agent.speed = MoveSpeed * (100.0f + add) / 100.0f;
            }
        }
        else
        {
            // Backpack not full: hide the backpack visuals and head back to the bound block. With
            // no block found, no destination is set.
            KnapsackProp.gameObject.SetActive(false);
            Backpack.gameObject.SetActive(false);
            _isBack = false;
            if (_bindBlock != null)
            {
                var (x, y) = GameUtils.GetBlockXY(_bindBlockIndex);
                if (GameUtils.GetBlockPosition(x, y, out var pos))
                {
                    pos.y += 1.2f;
                }

                _agent.destination = pos;
                _agent.speed = MoveSpeed * (100.0f + add) / 100.0f;
            }
        }
    }

    private void OnExcuteMoveState(string stateName)
    {
        PlayWalkAni();
        // 到达目的地
        if (!_agent.pathPending && _agent.remainingDistance < 0.5f)
        {
            MoveComplete();
        }
    }

    private void OnExitMoveState(string stateName)
    {
    }

    private void MoveComplete()
    {
        if (_isBack)
        {
            // Carried items are cleared only if the warehouse accepts them. Otherwise the farmer
            // returns to Idle still loaded, where the full-warehouse check keeps it waiting.
            if (Singleton<MoneyMgr>.Instance.AddWarehouseItemInfo(_warehouseIndex, _carryItemId, _carryItemNum))
            {
                _carryItemId = -1;
                _carryItemNum = 0;
            }

            _stateMachine.ChangeState(Enum.GetName(typeof(eFarmerState), eFarmerState.Idle));
        }
        else
        {
            // At the block, work starts only if the block is not changing stage and the warehouse
            // can still take the carried id.
            if ((_bindBlock != null && _bindBlock.IsChangeStage()) ||
                Singleton<MoneyMgr>.Instance.CheckWarehouseFull(_warehouseIndex, _carryItemId))
            {
                _stateMachine.ChangeState(Enum.GetName(typeof(eFarmerState), eFarmerState.Idle));
            }
            else
            {
                _stateMachine.ChangeState(Enum.GetName(typeof(eFarmerState), eFarmerState.Work));
            }
        }
    }

    private void OnEnterWorkState(string stateName)
    {
        // Registers this farmer with the block and shows its action area. OnExitWorkState hides
        // the area again.
        if (_bindBlock != null && !_bindBlock.IsChangeStage())
        {
            _bindBlock.SetBindFarmer(this);
            ActionArea.gameObject.SetActive(true);
        }
    }

    private int SortPathPoints(Vector3 pointA, Vector3 pointB)
    {
        // Orders points by descending z, then by x through a truncated difference. For equal z,
        // a.x 3.7 and b.x 1.2 give FloorToInt(2.5) = 2, so a sorts after b. A difference of 0.4
        // gives 0 and counts as equal.
        if (pointB.z > pointA.z)
            return 1;
        else if (pointB.z < pointA.z)
            return -1;
        else
            return Mathf.FloorToInt(pointA.x - pointB.x);
    }

    private int _workThinkCount;
    private void OnExcuteWorkState(string stateName)
    {
        // Because of the post-increment, the check passes on every 62nd call, when the count
        // reaches 61. It then forces Idle if the block under the farmer is not a plant block.
        if(_workThinkCount++ > 60){
            _workThinkCount = 0;
            var index = GameUtils.GetBlockIndex(this.transform.position);
            if(Singleton<WorldMgr>.Instance.GetBlock(index, out var block) && !block.IsPlantBlock()){
                _stateMachine.ChangeStateForce(Enum.GetName(typeof(eFarmerState), eFarmerState.Idle));
                return;
            }
        }
        
        // Empty dirt is looked up again every frame, and the animation follows the block's stage.
        // Stages not listed leave the animation unchanged.
        _targetDirt = _bindBlock.GetEmptyDirtBlock();
        switch (_bindBlock.GetPlantStage())
        {
            case ePlantStage.Empty:
                PlaySowMoveAni();
                break;
            case ePlantStage.Sprout:
            case ePlantStage.Leaf:
                PlayWateringMoveAni();
                break;
            case ePlantStage.Mature:
                PlayHarvestMoveAni();
                break;
        }

        // A full backpack sends the farmer to the warehouse through Move. Running out of empty
        // dirt sends it back toward the block, where MoveComplete decides again.
        if (CheckBackpackFull() || _targetDirt == null)
        {
            _stateMachine.ChangeState(Enum.GetName(typeof(eFarmerState), eFarmerState.Move));
            return;
        }

        _targetPosition = _targetDirt.transform.position;
        var sub = _targetPosition - transform.position;
        // Distance is measured in the horizontal plane only, so height differences between farmer
        // and dirt don't affect the 0.1 arrival threshold.
        sub.y = 0;
        if (sub.magnitude  > 0.1f)
        {
            // 移动到种植地
            _agent.destination = _targetPosition;
            _agent.speed = WorkSpeed;
        }
        else
        {
            _targetDirt = _bindBlock.GetEmptyDirtBlock();
        }
    }

    private void OnExitWorkState(string stateName)
    {
        ActionArea.gameObject.SetActive(false);
    }

    private void HideAllProps()
    {
        // Hides the tool props and water particles but leaves KnapsackProp as it was set.
        SowProp.gameObject.SetActive(false);
        WateringProp.gameObject.SetActive(false);
        HarvestProp.gameObject.SetActive(false);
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
        // Unlike sowing and harvesting, watering hides the knapsack and turns on the water
        // particles.
        KnapsackProp.gameObject.SetActive(false);
        WaterPartic.gameObject.SetActive(true);
    }

    private void ShowHarvestProps()
    {
        HarvestProp.gameObject.SetActive(true);
        KnapsackProp.gameObject.SetActive(true);
    }

    private void PlayIdleAni()
    {
        // The play helpers are called every frame from execute callbacks. The IsPlaying guard
        // keeps each clip from restarting and its props from flickering.
        if (PlayerAnimation.IsPlaying("idle0"))
        {
            return;
        }

        HideAllProps();

        PlayerAnimation.Play("idle0");
    }

    private void PlayOtherIdleAni()
    {
        // Integer Range excludes its upper bound, so index is 0, 1 or 2. The chosen clip is queued
        // after the current one.
        int index = UnityEngine.Random.Range(0, 3);

        HideAllProps();
        PlayerAnimation.PlayQueued("idle" + index);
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

    private void PlaySowMoveAni()
    {
        if (PlayerAnimation.IsPlaying("sow1"))
        {
            return;
        }

        HideAllProps();
        ShowSowProps();
        PlayerAnimation.Play("sow1");
    }

    private void PlayWateringMoveAni()
    {
        if (PlayerAnimation.IsPlaying("watering1"))
        {
            return;
        }

        HideAllProps();
        ShowWateringProps();
        PlayerAnimation.Play("watering1");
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
    }
}
