/*
 * Scene block for a box that the player opens by walking into it and that later rewards fruit with
 * a jump animation. Entry is recorded through BlinkBoxMgr and may raise a dialog event. The reward
 * comes back through the PlayPlantCollectAni event, which is bound in InitBlock and unbound in
 * OnDestroy; it adds items and spawns fruit models that turn into pooled UI icons flying to the
 * main view. A timer, also killed in OnDestroy, stops the opening particles.
 */
using System.Collections;
using DG.Tweening;
using MEvent;
using UnityEngine;

public class BlinkBoxBlock : SceneBlock
{
    private readonly float BaseScale = 1f;
    private readonly float BaseHeight = 1.6f;
    private readonly float JumpHeight = 2f;
    private readonly float RangeXPosition = 2.5f;
    private readonly float RangeZPosition = 2.5f;
    private readonly float ZOffset = 1.5f;
    private readonly float FirstJumpTime = 0.7f;
    private readonly float SecondJumpTime = 0.3f;
    /// <summary>
    /// Used together with _blockId to match broadcast events and BlinkBoxMgr state to this
    /// particular box.
    /// </summary>
    private int _blinkboxId;

    private EventObject _playPlantCollectEO;

    protected override void SetBlockType()
    {
        _blockType = AutoConfig.eBlockType.BlinkBox;
    }

    public void SetBlinkBoxId(int blinkId)
    {
        _blinkboxId = blinkId;
    }

    protected override void InitBlock()
    {
        _playPlantCollectEO =
            Singleton<EventSystem>.Instance.Bind(eEventType.PlayPlantCollectAni, OnCollectedPlant);
        //在创建地块的时候打开箱子
        if (_newBlock)
        {
            OnBlinkBoxOpened();
        }
    }

    private void OnBlinkBoxOpened()
    {
        Particle.transform.parent.gameObject.SetActive(true);
        Particle.Play(true);
        var delayTime = TimeUtils.GetTimerDelay(4f);
        // Killing the previous timer first restarts the countdown instead of leaving a second stop
        // pending.
        Singleton<TimerManager>.Instance.Kill(eTimerName.WarehouseEffectStop, this);
        Singleton<TimerManager>.Instance.Launch(eTimerName.WarehouseEffectStop, delayTime, 1, 1, this,
            (a) =>
            {
                Particle.Stop(true);
                Particle.transform.parent.gameObject.SetActive(false);
            });
    }

    private void OnDestroy()
    {
        Singleton<EventSystem>.Instance.UnBind(_playPlantCollectEO);
        Singleton<TimerManager>.Instance.Kill(eTimerName.WarehouseEffectStop, this);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other || !other.CompareTag("Player"))
        {
            return;
        }

        // Once BlinkBoxMgr reports this box as encountered, further entries are ignored.
        if (Singleton<BlinkBoxMgr>.Instance.Hasencounter(_blockId, _blinkboxId))
        {
            return;
        }

        Singleton<BlinkBoxMgr>.Instance.UnlockBlinkBox(_blockId, _blinkboxId);
        if (!Singleton<BlinkBoxMgr>.Instance.HasHolded(_blinkboxId))
        {
            // Deferred to the next frame, and carries the block id first and the box id second.
            Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowBlinkBoxDialog, _blockId, _blinkboxId);
        }
    }

    [SerializeField]
    private ParticleSystem Particle;

    private void OnCollectedPlant(params object[] args)
    {
        // Arguments arrive as block id, box id and an int where 1 doubles the reward; every bound
        // box receives the event, so the id check below picks the right one.
        var blockId = (int)args[0];
        var blinkBoxId = (int)args[1];
        var doubleReward = (int)args[2];
        if (blockId == _blockId && blinkBoxId == _blinkboxId)
        {
            PlayCollectAni(doubleReward);
        }
    }

    private void PlayCollectAni(int doubleReward)
    {
        if (!Singleton<BlinkBoxMgr>.Instance.GetBlinkBoxConfig(_blinkboxId, out var blinkBox))
        {
            return;
        }

        if (!Singleton<AutoConfig>.Instance.o_config_plant_map.TryGetValue(blinkBox.blinkId,
                out var configPlant))
        {
            return;
        }

        // Example: a configured num of 5 with doubleReward 1 adds 10 fruit; the loop below spawns
        // ten models no matter what that count is.
        var finalNum = doubleReward == 1 ? blinkBox.num * 2 : blinkBox.num;
        Singleton<MoneyMgr>.Instance.AddItem(configPlant.fruit, finalNum);
        var iconRes = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabFruit,
            configPlant.fruit.ToString());
        for (var i = 0; i < 10; i++)
        {
            var clone = UnityEngine.Object.Instantiate(iconRes);
            clone.transform.SetParent(transform, false);
            // Each model starts 1.6 above the block centre and, over 1 second, drifts linearly to
            // a random X in [-2.5, 2.5] and a random Z in [-4, 1], which is the range shifted back
            // by ZOffset.
            clone.transform.localPosition = new Vector3(0, BaseHeight, 0);
            clone.transform.eulerAngles = new Vector3(60f, 0f, 0f);
            clone.transform.localScale = Vector3.one * BaseScale;
            var finalTime = FirstJumpTime + SecondJumpTime;
            var sequence = DOTween.Sequence();
            sequence.Append(clone.transform
                .DOLocalMoveX(Random.Range(-RangeXPosition, RangeXPosition), finalTime)
                .SetEase(Ease.Linear));
            sequence.Insert(0,
                clone.transform.DOLocalMoveZ(Random.Range(-RangeZPosition - ZOffset, RangeZPosition - ZOffset),
                        finalTime)
                    .SetEase(Ease.Linear));
            // Y rises to 3.6 and returns to 1.6 within the first 0.7 seconds, then a smaller
            // bounce to about 2.27 follows.
            sequence.Insert(0,
                clone.transform.DOLocalMoveY(BaseHeight + JumpHeight, FirstJumpTime / 2f)
                    .SetEase(Ease.OutCirc));
            sequence.Insert(0 + FirstJumpTime / 2f,
                clone.transform.DOLocalMoveY(BaseHeight, FirstJumpTime / 2f).SetEase(Ease.InCirc));
            sequence.Insert(0 + FirstJumpTime,
                clone.transform.DOLocalMoveY(BaseHeight + JumpHeight / 3f, FirstJumpTime / 2f)
                    .SetEase(Ease.OutCirc));
            sequence.Insert(0 + FirstJumpTime + SecondJumpTime / 2f,
                clone.transform.DOLocalMoveY(BaseHeight, FirstJumpTime / 2f).SetEase(Ease.InCirc));
            // Appended, so it runs after all the tweens above finish, and it hands the model over
            // to CreateItemIcon.
            sequence.AppendCallback(() =>
            {
                StartCoroutine(CreateItemIcon(configPlant.fruit, clone.transform));
            });
        }
    }

    private IEnumerator CreateItemIcon(int id, Transform t)
    {
        // The random wait of 0 to 0.5 seconds staggers the ten icons.
        yield return new WaitForSeconds(Random.Range(0f, 0.5f));
        Destroy(t.gameObject);
        if (Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.ItemIcon, out var pool))
        {
            var itemIcon = pool.RentObject<ItemIcon>();
            if (itemIcon != null)
            {
                if (Singleton<UIManager>.Instance.GetSingletonUi<MainView>(eUIType.MainView, out var mainView))
                {
                    var targetPosition = mainView.GetFruitIconPosition(id);
                    itemIcon.OnInit(id, targetPosition);
                    itemIcon.transform.SetParent(mainView.transform, false);
                    // t.position can still be read here because Destroy only takes effect at the
                    // end of the frame; the model's world position becomes the icon's starting
                    // screen point.
                    itemIcon.transform.position = Camera.main.WorldToScreenPoint(t.position);
                    itemIcon.transform.localScale = Vector3.one * BaseScale;
                }
            }
        }
    }
}
