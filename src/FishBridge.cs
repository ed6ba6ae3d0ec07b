/*
 * A level-gated barrier. Start compares LevelMgr's shown level with LimitLevel and, if it is
 * reached, marks the barrier open and skips all prompt handling. Otherwise it builds a
 * "BridgeLimit" prompt showing the required level and hands it to UIManager's lower layer. Each
 * frame it keeps that prompt over the barrier's screen position, and it shows the prompt only
 * while a Player-tagged body is inside the trigger. HideBridge sinks the barrier and then runs the
 * given callback; FishCamera's ChangeFocusTransform calls it after panning to the barrier.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 地图解锁栏
/// </summary>
public class FishBridge : MonoBehaviour
{
    /// <summary>
    /// 解锁等级
    /// </summary>
    public int LimitLevel;

    // 限制提示栏
    private Transform _bridgeLimit;

    // 限制是否结束
    private bool _isOpen;

    private void Start()
    {
        // Reaching the level exactly counts as unlocked; for example, show level 5 with LimitLevel
        // 5 creates no prompt.
        if (Singleton<LevelMgr>.Instance.GetShowLevel() >= LimitLevel)
        {
            _isOpen = true;
            return;
        }

        var limitPrefab = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.UIComponent, "BridgeLimit");
        if (limitPrefab != null)
        {
            var go = Instantiate(limitPrefab);
            _bridgeLimit = go.transform;
            // The prompt starts hidden, and only the trigger enter and exit handlers toggle it.
            _bridgeLimit.gameObject.SetActive(false);

            // For example, LimitLevel 12 displays "Lv:12".
            _bridgeLimit.Find("Text").GetComponent<Text>().text = string.Format("Lv:{0}", LimitLevel);

            var camera = Camera.main;
            var screenPoint = camera.WorldToScreenPoint(transform.position);
            Singleton<UIManager>.Instance.AddLowerLayer(_bridgeLimit, screenPoint);
        }
    }

    private void Update()
    {
        if (_isOpen)
            return;
        if (_bridgeLimit == null)
            return;
        var camera = Camera.main;
        // The position is reprojected every frame, so the prompt follows the barrier as the camera
        // moves.
        _bridgeLimit.position = camera.WorldToScreenPoint(transform.position);
    }

    private void OnDestroy()
    {
        // This stops the HideBridge tween from running on a destroyed transform.
        transform.DOKill();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_isOpen)
            return;

        // The tag is read from the rigidbody's transform, so a collider on a child of the player
        // still matches.
        if (other != null && other.attachedRigidbody.transform.CompareTag("Player"))
        {
            _bridgeLimit.gameObject.SetActive(true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (_isOpen)
            return;

        if (other != null && other.attachedRigidbody.transform.CompareTag("Player"))
        {
            _bridgeLimit.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 消失
    /// </summary>
    public void HideBridge(TweenCallback callback)
    {
        const float y = -3f;
        const float time = 1f;
        // The barrier moves to local Y -3 over 1 second at constant speed, and the callback fires
        // when the move completes.
        transform.DOLocalMoveY(y, time).SetEase(Ease.Linear).OnComplete(callback);
    }
}
