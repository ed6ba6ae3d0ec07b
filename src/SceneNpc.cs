/*
 * Runs a market NPC that waves and shows a pooled market label while the player is within a
 * distance band. Each frame, once the player exists and no clip is playing, it measures the
 * distance to the player. Outside RangeArea it queues idle and returns the label; inside, it
 * queues wave then idle and rents the label if none is held. A held label is returned on destroy.
 */
using UnityEngine;

//市场NPC
public class SceneNpc : MonoBehaviour
{
    [SerializeField] 
    [FloatRangeSlider(0f, 20f)]
    private FloatRange RangeArea; //市场信息显示的范围

    private readonly string IdleName = "idle";
    private readonly string WaveName = "wave";
    private Animation _animation;
    private ScenePlayer _player;
    private MarketInfo _marketInfo;

    private void Awake()
    {
        _animation = GetComponent<Animation>();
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
            HideMarkerInfo();
            return;
        }

        _animation.PlayQueued(WaveName);
        _animation.PlayQueued(IdleName);
        ShowMarkerInfo();
    }

    private void OnDestroy()
    {
        Pool pool;
        if (_marketInfo != null)
        {
            if (Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.MarketInfo, out pool))
            {
                pool.GiveBackObject(_marketInfo);
            }
        }
    }

    private void ShowMarkerInfo()
    {
        // The label is rented once and kept while the player stays in range.
        if (_marketInfo != null) //已经缓存
        {
            return;
        }

        Pool pool;
        if (!Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.MarketInfo, out pool))
        {
            return;
        }
        _marketInfo = pool.RentObject<MarketInfo>();
        var blockIndex = GameUtils.GetBlockIndex(transform.position); //区块id
        // The label is set up with this NPC's block index and transform.
        _marketInfo.SetMarketInfo(blockIndex, transform); //农田id
        var screenPosition = Camera.main.WorldToScreenPoint(transform.position);
        Singleton<UIManager>.Instance.AddLowerLayer(_marketInfo.transform, screenPosition);
    }

    private void HideMarkerInfo()
    {
        if (_marketInfo == null)
        {
            return;
        }

        Pool pool;
        if (Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.MarketInfo, out pool))
        {
            // Nulling the field after returning the label lets the next in-range frame rent a
            // fresh one.
            pool.GiveBackObject(_marketInfo);
            _marketInfo = null;
        }
    }
}
