/*
 * A follow camera that keeps itself a set distance back from its focus along its own forward axis,
 * recomputed in LateUpdate. The distance eases between 42 and 47, one step per frame, while _far
 * is set, and eases back when it is cleared. ChangeFocusTransform sets _limit to suspend
 * following, tweens over to a bridge and then asks that bridge to sink. SetDefaultFocus tweens
 * back to the focus, and following resumes only once that tween completes and clears _limit.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 相机类
/// </summary>
public class FishCamera : MonoBehaviour
{
    // 聚焦的Transform
    private Transform focus;

    // 限制
    private bool _limit;

    // 加大距离
    private bool _far;

    /// <summary>
    /// 默认相机距离
    /// </summary>
    private readonly float DefaultDistance = 42f;

    /// <summary>
    /// 最大相机距离
    /// </summary>
    private readonly float FarDistance = 47f;

    // 距离
    private float _distance = 42f;

    // 统计
    private int _count;

    // 移动时间
    private readonly float MoveTime = 30f;

    private void OnDestroy()
    {
        transform.DOKill();
    }

    private void LateUpdate()
    {
        // The distance is updated first so this frame's position uses this frame's distance.
        UpdateDistance();
        UpdateCamera();
    }

    private void UpdateDistance()
    {
        // The post-increment and post-decrement below leave _count one step past either end, so it
        // is clamped back into 0..30 here before use.
        if (_count < 0)
        {
            _count = 0;
        }

        if (_count > MoveTime)
        {
            _count = Mathf.FloorToInt(MoveTime);
        }

        // The zoom advances per frame, not per second, so a full change takes 30 frames; for
        // example, _count 15 gives Lerp(42, 47, 0.5) = 44.5.
        if (_far)
            _distance = Mathf.Lerp(DefaultDistance, FarDistance, _count++ / MoveTime);
        else
            _distance = Mathf.Lerp(DefaultDistance, FarDistance, _count-- / MoveTime);
    }

    private void UpdateCamera()
    {
        // Following is suspended while a tween moves the camera, so the two do not fight.
        if (_limit)
            return;

        if (focus == null)
            return;


        var fPos = focus.position;
        var forward = transform.forward;
        transform.localPosition = fPos - forward * _distance;
    }

    /// <summary>
    /// 设置聚焦Transform
    /// </summary>
    public void SetFocusTransform(Transform t)
    {
        focus = t;
    }

    /// <summary>
    /// 聚焦transform变化
    /// </summary>
    /// <param name="fishBridge"></param>
    /// <param name="callback"></param>
    public void ChangeFocusTransform(FishBridge fishBridge, TweenCallback callback)
    {
        _limit = true;
        var fPos = fishBridge.transform.position;
        var forward = transform.forward;
        // The current _distance is used so the bridge is framed the same way as normal following.
        var pos = fPos - forward * _distance;
        // UpdateType.Normal with false makes the 3-second move scale with Time.timeScale; the
        // callback is passed on to HideBridge rather than run here.
        transform.DOMove(pos, 3f).SetEase(Ease.Linear).SetUpdate(UpdateType.Normal, false).OnComplete(() => { fishBridge.HideBridge(callback); });
    }

    /// <summary>
    /// 重置聚焦
    /// </summary>
    public void SetDefaultFocus()
    {
        if (focus == null)
        {
            return;
        }

        var fPos = focus.position;
        var forward = transform.forward;
        var pos = fPos - forward * _distance;
        // _limit is cleared only when the tween ends, so LateUpdate does not snap the camera
        // mid-move.
        transform.DOMove(pos, 3f).SetEase(Ease.Linear).SetUpdate(UpdateType.Normal, false).OnComplete(() => { _limit = false; });
    }

    /// <summary>
    /// 拉远相机
    /// </summary>
    public void SetFarCamera()
    {
        _far = true;
    }

    /// <summary>
    /// 还原相机
    /// </summary>
    public void SetDefaultCamera()
    {
        _far = false;
    }
}
