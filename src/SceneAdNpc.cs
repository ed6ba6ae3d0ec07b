/*
 * Runs an ad NPC that waves and shows a pooled ad label while the player is within a distance
 * band. Each frame, once the player exists and no clip is playing, it measures the distance to the
 * player. Outside RangeArea it queues idle and returns the label; inside, it queues wave then idle
 * and rents the label if none is held. A held label is returned on destroy.
 */
using UnityEngine;

//广告NPC
public class SceneAdNpc : MonoBehaviour
{
    [FloatRangeSlider(0f, 20f)] [SerializeField]
    private FloatRange RangeArea; //广告触发的范围

    [SerializeField] private string ShowInfo = "";//显示的文本

    private readonly string IdleName = "idle";
    private readonly string WaveName = "wave";
    private Animation _animation;
    private ScenePlayer _player;
    private ADInfo _adInfo;

    private void Awake()
    {
        _animation = GetComponentInChildren<Animation>();
        // The player may not exist yet; Update retries until it does.
        _player = Singleton<WorldMgr>.Instance.GetPlayer();
    }

    private void Update()
    {
        if (_player == null)
        {
            _player = Singleton<WorldMgr>.Instance.GetPlayer();
            return;
        }

        // The distance check runs only between clips, so a queued wave and idle finish before the
        // next decision.
        if (_animation == null || _animation.isPlaying)
        {
            return;
        }

        var lens = transform.position - _player.transform.position;
        // The band is inclusive: a distance equal to Min or Max still counts as in range.
        if (lens.magnitude > RangeArea.Max || lens.magnitude < RangeArea.Min)
        {
            _animation.PlayQueued(IdleName);
            HideADInfo();
            return;
        }

        _animation.PlayQueued(WaveName);
        _animation.PlayQueued(IdleName);
        ShowADInfo();
    }

    private void OnDestroy()
    {
        Pool pool;
        if (_adInfo != null)
        {
            if (Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.ADInfo, out pool))
            {
                pool.GiveBackObject(_adInfo);
            }
        }
    }

    private void ShowADInfo()
    {
        // The label is rented once and kept while the player stays in range.
        if (_adInfo != null) //已经缓存
        {
            return;
        }

        Pool pool;
        if (!Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.ADInfo, out pool))
        {
            return;
        }
        _adInfo = pool.RentObject<ADInfo>();
        // The label is set up with this NPC's block index, transform and ShowInfo text.
        var blockIndex = GameUtils.GetBlockIndex(transform.position); //区块id
        _adInfo.SetADInfo(blockIndex, transform, ShowInfo); //农田id
        // The UI layer is placed at the NPC's screen position from the main camera.
        var screenPosition = Camera.main.WorldToScreenPoint(transform.position);
        Singleton<UIManager>.Instance.AddLowerLayer(_adInfo.transform, screenPosition);
    }

    private void HideADInfo()
    {
        if (_adInfo == null)
        {
            return;
        }

        Pool pool;
        if (Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.ADInfo, out pool))
        {
            pool.GiveBackObject(_adInfo);
            _adInfo = null;
        }
    }
}
