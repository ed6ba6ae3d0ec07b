/*
 * Moves the attached object along a Bezier arc from its start position to the fishing boat's
 * harvest point over JumpTime seconds, then calls SetHarvest on its FishBase once the arc is
 * complete.
 */
using UnityEngine;

/// <summary>
/// 移动贝塞尔曲线控制
/// </summary>
public class BezierMove : MonoBehaviour
{
    readonly float JumpHeight = 6;
    readonly float JumpTime = 0.5f;
    private Vector3 _begin;   //起始点
    private Vector3 _center;  //控制点
    private Transform _boat;
    //当前时间值
    private float _time;

    //初始化数据
    private void Start()
    {
        _begin = transform.position;
        _boat = FishWorld.Instance.GetFishingBoat().GetComponent<FishingBoat>().GetHarvestPoint();
        _center = (_begin + _boat.position) / 2 + new Vector3(0, JumpHeight, 0);
    }
    //更新削峰卡顿
    private void FixedUpdate()
    {
        // _time grows by a fraction of the whole jump each tick. With JumpTime 0.5 and a 0.02 s
        // step, it adds 0.04 per tick, so about 25 ticks finish the arc.
        _time += Time.fixedDeltaTime / JumpTime;
        if (_time > 1)
        {
            GetComponent<FishBase>().SetHarvest();
        }
        else
        {
            Vector3 v = MathUtils.GetBezierPoint(_time, _begin, _center, _boat.position);
            transform.LookAt(v);
            transform.position = v;
        }
    }
}
