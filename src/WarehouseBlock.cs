/*
 * Scene block for a warehouse whose stock MoneyMgr holds under this block's _index. It listens for
 * item changes, resets and upgrades, filtered to that index. In response it switches its animation
 * to "half", "full" or "empty", or plays an upgrade particle effect. When the player enters its
 * trigger and the warehouse holds anything, it scatters fruit models that bounce out and turn into
 * UI icons flying to the main view, then asks MoneyMgr to hand over the stock. Update also fires
 * near and far events as the player crosses a fixed distance.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Farm.NetRequest;
using UnityEngine;

public class WarehouseBlock : SceneBlock
{
    [SerializeField]
    private Animation anim;
    [SerializeField]
    private ParticleSystem Particle;

    /// <summary>
    /// Tuning for the fruit bounce in PlayCollectAni: heights in local units, ranges for the random
    /// landing spot, and the lengths of the first and second hop.
    /// </summary>
    private readonly float BaseScale = 1f;
    private readonly float BaseHeight = 1.6f;
    private readonly float JumpHeight = 2f;
    private readonly float RangeXPosition = 2.5f;
    private readonly float RangeZPosition = 2.5f;
    private readonly float ZOffset = 1.5f;
    private readonly float FirstJumpTime = 0.7f;
    private readonly float SecondJumpTime = 0.3f;
    
    /// <summary>
    /// Whether the player was inside the radius last frame; near and far events fire only when this
    /// changes.
    /// </summary>
    private bool _near;
    /// <summary>
    /// Latched once a threshold is reached so each animation plays once; only
    /// OnResetWarehouseResource clears them.
    /// </summary>
    private bool _isHalf;
    private bool _isFull;
    
    /// <summary>
    /// Handles returned by Bind, kept so OnDestroy can unbind the same subscriptions.
    /// </summary>
    private MEvent.EventObject _warehouseItemChangeEO;
    private MEvent.EventObject _resetWarehouseResourceEO;
    private MEvent.EventObject _warehouseUpgradeEO;

    /// <summary>
    /// True from the start of a collect until the timer launched in OnTriggerEnter clears it;
    /// blocks a second collect meanwhile.
    /// </summary>
    private bool _playCollectAni;

    protected override void SetBlockType()
    {
        _blockType = AutoConfig.eBlockType.Warehouse;
    }

    protected override void InitBlock()
    {
        // Registers this block's warehouse with MoneyMgr before the capacity checks below read it.
        Singleton<MoneyMgr>.Instance.CreateWarehouse(_index);
        _warehouseItemChangeEO = Singleton<MEvent.EventSystem>.Instance.Bind(eEventType.WarehouseItemChange, OnWarehouseItemChange);
        _resetWarehouseResourceEO = Singleton<MEvent.EventSystem>.Instance.Bind(eEventType.ResetWarehouseResource, OnResetWarehouseResource);
        _warehouseUpgradeEO = Singleton<MEvent.EventSystem>.Instance.Bind(eEventType.WarehouseUpgrade, OnWarehouseUpgrade);
        // Checked once here so a warehouse that already holds stock shows the matching animation
        // from the start.
        CheckCapacityHalf(_index);
        CheckCapacityFull(_index);
    }

    private void Update()
    {
        ScenePlayer player = Singleton<WorldMgr>.Instance.GetPlayer();
        if (player == null)
            return;
        // 72 is the squared radius, about 8.49 units; comparing squares avoids a square root.
        if ((this.transform.position - player.transform.position).sqrMagnitude <= 72f)
        {
            if (_near == false)
            {
                _near = true;
                Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.PlayerNearWarehouse, _index);
            }
        }
        else
        {
            if (_near == true)
            {
                _near = false;
                Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.PlayerFarWarehouse, _index);
            }
        }
    }

    void OnDestroy()
    {
        Singleton<MEvent.EventSystem>.Instance.UnBind(_warehouseItemChangeEO);
        Singleton<MEvent.EventSystem>.Instance.UnBind(_resetWarehouseResourceEO);
        Singleton<MEvent.EventSystem>.Instance.UnBind(_warehouseUpgradeEO);
    }
    
    void OnTriggerEnter(Collider other)
    {
        if (_playCollectAni)
            return;
        if (other != null && other.CompareTag("Player"))
        {
            if (Singleton<MoneyMgr>.Instance.GetWarehouseInfo(_index, out WarehouseInfo warehouseInfo))
            {
                bool empty = true;
                // Only counts matter: a map whose entries all hold zero counts as empty, and
                // nothing happens.
                foreach (var itemInfo in warehouseInfo._itemInfoMap)
                {
                    if (itemInfo.Value._itemNum > 0)
                    {
                        empty = false;
                        break;
                    }
                }
                
                if (!empty)
                {
                    // PlayCollectAni reads the warehouse contents, so it runs before
                    // GetWarehouseResource is asked to hand them over.
                    PlayCollectAni();
                    _playCollectAni = true;
                    Singleton<MoneyMgr>.Instance.GetWarehouseResource(_index);
                    int delay = TimeUtils.GetTimerDelay(2f);
                    
                    // Killing the old timer first leaves only one reset pending, with its delay
                    // counted from this collect.
                    Singleton<TimerManager>.Instance.Kill(eTimerName.WarehousePlayAni, this);
                    Singleton<TimerManager>.Instance.Launch(eTimerName.WarehousePlayAni, delay, 1, 1, this, (o) => { _playCollectAni = false; });
                }
            }
            
        }
    }
    
    
    void OnWarehouseItemChange (params object []args)
    {
        // args[0] is the warehouse index; events for other warehouses are ignored.
        int warehouseIndex = (int)args[0];
        if (warehouseIndex != _index)
            return;
        CheckCapacityHalf(warehouseIndex);
        CheckCapacityFull(warehouseIndex);
    }
    /// <summary>
    /// Applies to this block's warehouse only.
    /// </summary>
    void OnResetWarehouseResource (params object []args)
    {
        int warehouseIndex = (int)args[0];
        if (warehouseIndex != _index)
            return;
        _isHalf = false;
        _isFull = false;
        anim.Play("empty");
    }

    void OnWarehouseUpgrade(params object[] args)
    {
        int warehouseIndex = (int) args[0];
        if (warehouseIndex != _index)
        {
            return;
        }
        Particle.transform.parent.gameObject.SetActive(true);
        Particle.Play();
        // Killing and relaunching restarts the stop timer, so a second upgrade during the effect
        // keeps it running instead of cutting it short.
        int delay = TimeUtils.GetTimerDelay(3);
        Singleton<TimerManager>.Instance.Kill(eTimerName.WarehouseEffectStop, this);
        
        Singleton<TimerManager>.Instance.Launch(eTimerName.WarehouseEffectStop, delay, 1, 1, this, (o) => 
        { 
            Particle.Stop();
            Particle.transform.parent.gameObject.SetActive(false);
        });
    }

    private void CheckCapacityHalf(int warehouseIndex)
    {
        if (_isHalf)
            return;
        MoneyMgr moneyMgr = Singleton<MoneyMgr>.Instance;
        if (moneyMgr.GetWarehouseInfo(warehouseIndex, out WarehouseInfo warehouseInfo) == false)
            return;
        int capacity = moneyMgr.GetWarehouseCapacity(warehouseIndex);
        int num = 0;
        foreach (var item in warehouseInfo._itemInfoMap.Values)
        {
            num += item._itemNum;
        }

        // The threshold is one and a half times capacity: with a capacity of 20, the "half"
        // animation starts at 30 items.
        if (num >= capacity * 1.5f)
        {
            _isHalf = true;
            anim.Play("half");
        }
    }
    
    private void CheckCapacityFull(int warehouseIndex)
    {
        if (_isFull)
            return;
        MoneyMgr moneyMgr = Singleton<MoneyMgr>.Instance;
        if (moneyMgr.GetWarehouseInfo(warehouseIndex, out WarehouseInfo warehouseInfo) == false)
            return;
        int capacity = moneyMgr.GetWarehouseCapacity(warehouseIndex);
        int num = 0;
        foreach (var item in warehouseInfo._itemInfoMap.Values)
        {
            num += item._itemNum;
        }
        // Three times capacity, so a capacity of 20 needs 60 items. Half and full are checked
        // separately, so one change can latch both.
        if (num >= capacity * 3)
        {
            _isFull = true;
            anim.Play("full");
        }
    }
    //播放领取动画
    private void PlayCollectAni()
    {
        if (Singleton<MoneyMgr>.Instance.GetWarehouseInfo(_index, out WarehouseInfo warehouseInfo) == false)
            return;
        foreach (var pair in warehouseInfo._itemInfoMap)
        {
            ItemInfo itemInfo = pair.Value;
            if (itemInfo._itemNum > 0)
            {
                GameObject goOri = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabFruit, itemInfo._itemId.ToString());
                // Ten fruit for each item type with a nonzero count, whatever that count is.
                for (int i = 0; i < 10; i++)
                {
                    GameObject go = GameObject.Instantiate(goOri);
                    go.transform.SetParent(transform, false);
                    go.transform.localPosition = new Vector3(0, BaseHeight, 0f);
                    go.transform.eulerAngles = new Vector3(60, 0, 0);
                    go.transform.localScale = Vector3.one * BaseScale;
                    // The whole flight lasts 1.0 s: X and Z move linearly over all of it while Y
                    // makes two hops in the same span.
                    float moveTime = FirstJumpTime + SecondJumpTime;

                    var seq = DOTween.Sequence();
                    // The landing spot is random within ±2.5 on X and from -4 to 1 on Z, because
                    // ZOffset shifts the Z range.
                    seq.Append(go.transform.DOLocalMoveX(Random.Range(-RangeXPosition, RangeXPosition), moveTime).SetEase(Ease.Linear));
                    seq.Insert(0, go.transform.DOLocalMoveZ(Random.Range(-RangeZPosition - ZOffset, RangeZPosition - ZOffset), moveTime).SetEase(Ease.Linear));
                    // The first hop rises to 3.6 in 0.35 s and falls back to 1.6 by 0.7 s. The
                    // second rises to about 2.27 and lands at 1.0 s.
                    seq.Insert(0, go.transform.DOLocalMoveY(BaseHeight + JumpHeight, FirstJumpTime / 2).SetEase(Ease.OutCirc));
                    seq.Insert(FirstJumpTime / 2, go.transform.DOLocalMoveY(BaseHeight, FirstJumpTime / 2).SetEase(Ease.InCirc));
                    seq.Insert(FirstJumpTime, go.transform.DOLocalMoveY(BaseHeight + JumpHeight / 3f, SecondJumpTime / 2).SetEase(Ease.OutCirc));
                    seq.Insert(FirstJumpTime + SecondJumpTime / 2, go.transform.DOLocalMoveY(BaseHeight, SecondJumpTime / 2).SetEase(Ease.InCirc));
                    // Appended after the 1.0 s X tween, so the callback runs once the fruit has
                    // landed.
                    seq.AppendCallback(() =>
                    {
                        StartCoroutine(CreateItemIcon(itemInfo._itemId, go.transform));
                    });
                }
            }
        }
        // Sent once per collect, after every fruit tween has been started.
        StartCoroutine(GameNetMgr.SendPlayerEvent(StorageMgr.GetUserId(), 1003, "仓库领取成功"));
    }

    private IEnumerator CreateItemIcon(int id, Transform t)
    {
        // A random stagger of up to half a second, so the icons do not all launch together.
        yield return new WaitForSeconds(Random.Range(0f, 0.5f));
        // Destroy takes effect at the end of the frame, so t.position can still be read below.
        Destroy(t.gameObject);
        if (Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.ItemIcon, out Pool itemIconPool))
        {
            ItemIcon itemIcon = itemIconPool.RentObject<ItemIcon>();
            // If no icon is rented or the main view is missing, the fruit is still destroyed and
            // no icon appears.
            if (itemIcon != null && Singleton<UIManager>.Instance.GetSingletonUi<MainView>(eUIType.MainView, out MainView mainView))
            {
                // The icon flies from the fruit's screen position to that fruit's slot in the main
                // view.
                Vector3 tarPos = mainView.GetFruitIconPosition(id);
                itemIcon.OnInit(id, tarPos, null);
                itemIcon.transform.SetParent(mainView.transform, false);
                itemIcon.transform.position = Camera.main.WorldToScreenPoint(t.position);
                itemIcon.transform.localScale = Vector3.one * BaseScale;
            }
        }
    }
}
