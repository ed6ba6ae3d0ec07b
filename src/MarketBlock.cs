/*
 * Runs a market block where the player sells by standing inside it. On entry, unless a guide is
 * running or the player holds none of the market's goods, it may open a sell dialog; while that
 * dialog is pending, _multiRet blocks the repeated selling that OnTriggerStay fires every sixth
 * stay callback. Leaving the block resets the entry flag and the sell multiplier.
 */
using MEvent;
using UnityEngine;

//集市
public class MarketBlock : SceneBlock
{
    /// <summary>
    /// Number of stay callbacks between SellItem events.
    /// </summary>
    private readonly int StayInterval = 6;

    [SerializeField] private Transform GoldArea;

    private int _stayCount;
    private bool _enterBlock;
    private bool _multiRet; //多倍收获是否返回

    protected override void SetBlockType()
    {
        _blockType = AutoConfig.eBlockType.Market;
    }

    protected override void InitBlock()
    {
    }

    public Vector3 GetGoldPosition()
    {
        return GoldArea.position;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other && other.CompareTag("Player"))
        {
            // _enterBlock makes the entry logic run once per visit until OnTriggerExit clears it.
            if (_enterBlock)
            {
                return;
            }
            _enterBlock = true;

            if (Singleton<GuideMgr>.Instance.IsInGuide())
            {
                return;
            }

            //该集市是否有商品
            var hasGoods = false;
            // The goods check applies only when both config lookups succeed; if either fails, the
            // chance roll still runs.
            if (AutoConfig.Instance.o_config_farm.TryGetValue(_index, out var farmCfg) && AutoConfig.Instance.o_config_market_map.TryGetValue(farmCfg._blockId, out var marketCfg))
            {
                for (var i = 0; i < marketCfg.goods.Length; i++)
                {
                    var cfgId = marketCfg.goods[i];
                    if (Singleton<MoneyMgr>.Instance.GetItemNum(cfgId) > 0)
                    {
                        hasGoods = true;
                        break;
                    }
                }
                if (!hasGoods)
                {
                    return;
                }
            }

            // Random.Range(0, 100) yields 0 to 99, so 31 to 99 opens the dialog, a 69 in 100
            // chance.
            if (Random.Range(0, 100) > 30)
            {
                _multiRet = true;
                Singleton<UIManager>.Instance.ShowLayer<SellDialog>(eUIType.SellDialog, (a) => { onCloseMulti(); });
            }
            else
            {
                _multiRet = false;
            }
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (!_enterBlock)
        {
            return;
        }

        if (_multiRet)
        {
            return;
        }

        if (other && other.CompareTag("Player"))
        {
            // With StayInterval 6, SellItem fires on every sixth callback, after which the counter
            // restarts from zero.
            if (++_stayCount < StayInterval)
            {
                return;
            }

            _stayCount = 0;

            EventSystem.Instance.Fire(eEventType.SellItem, this._index);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other && other.CompareTag("Player"))
        {
            _enterBlock = false;
            Singleton<MoneyMgr>.Instance.SetSellMulti();
        }
    }

    private void onCloseMulti()
    {
        _multiRet = false;
    }

    private void OnApplicationPause(bool focus)
    {
        // When the argument is false, the pending dialog flag is dropped so stay-selling can
        // resume.
        if (!focus)
        {
            _multiRet = false;
        }
    }
}
