/*
 * A pooled coin that first bursts outward from where it spawns, then flies to the fishing boat and
 * returns itself to the FishGold pool. ShowAnim needs the object started and _fishGoldInfo set,
 * and both Start and SetFishGoldInfo can trigger it. For a reused coin, _loaded is still true, so
 * SetFishGoldInfo starts the animation after OnInit has reset its flight state.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 鱼币
/// </summary>
public class FishGold : PoolObject
{
    /// <summary>
    /// 移动时间
    /// </summary>
    private readonly float MoveTime = 1f;

    // 目标
    private Transform _target;

    // 飞鱼币数据
    private FishGoldInfo _fishGoldInfo;

    // 动画完成
    private bool _burstDone;

    // 开始位置
    private Vector3 _position;

    // 时间
    private float _time;

    // 加载完成
    private bool _loaded;


    private void Start()
    {
        _loaded = true;
        ShowAnim();
    }

    /// <summary>
    /// 执行动画
    /// </summary>
    private void ShowAnim()
    {
        const float t = 0.5f;
        // The angle is in degrees, measured from +Z toward +X on the ground plane; for example,
        // angle 90 with distance 2 moves the coin 2 units along +X in 0.5 seconds.
        transform.DOMove(transform.position + _fishGoldInfo.distance * new Vector3(Mathf.Sin(_fishGoldInfo.angle * Mathf.PI / 180), 0, Mathf.Cos(_fishGoldInfo.angle * Mathf.PI / 180)), t).OnComplete(() =>
        {
            _burstDone = true;
            // The start point and target are captured after the burst, so the flight begins where
            // the burst ended.
            _position = transform.position;
            _target = FishWorld.Instance.GetFishingBoat();
        });
    }

    private void Update()
    {
        if (!_burstDone)
            return;

        _time += Time.deltaTime;
        if (_time <= MoveTime)
        {
            // _time serves directly as the Lerp factor, which fits MoveTime being 1; the target is
            // 3.2 units above the boat and is read every frame, so a moving boat is tracked.
            transform.position = Vector3.Lerp(_position, _target.position + new Vector3(0, 3.2f, 0), _time);
            return;
        }

        if (Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.FishGold, out var pool))
        {
            pool.GiveBackObject(this);
        }
    }

    private void OnDestroy()
    {
        transform.DOKill();
    }

    /// <summary>
    /// 设置飞鱼币数据
    /// </summary>
    /// <param name="fishGoldInfo"></param>
    public void SetFishGoldInfo(FishGoldInfo fishGoldInfo)
    {
        _fishGoldInfo = fishGoldInfo;
        if (_loaded)
            ShowAnim();
    }

    public override void OnInit()
    {
        _target = null;
        _burstDone = false;
        _position = Vector3.zero;
        // _time is reset so the next flight starts its Lerp from zero.
        _time = 0;
    }
}
