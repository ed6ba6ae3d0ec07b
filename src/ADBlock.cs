/*
 * Trigger block that opens a one-click sell dialog when the player walks onto it, choosing the
 * dialog from the ad type set through SetADType. A flag set on entry and cleared on exit makes
 * each visit open at most one dialog, and GetGoldPosition exposes a serialized anchor transform to
 * callers.
 */
using UnityEngine;

public class ADBlock : SceneBlock
{
    [SerializeField]
    private Transform GoldArea;
    private AutoConfig.eADType _adType;
    /// <summary>
    /// Set on the first player entry and cleared only by OnTriggerExit, so repeated enter callbacks
    /// during one visit are ignored.
    /// </summary>
    private bool _enterBlock;

    protected override void SetBlockType()
    {
        _blockType = AutoConfig.eBlockType.AD;
    }

    protected override void InitBlock()
    {
    }

    public Vector3 GetGoldPosition()
    {
        return GoldArea.position;
    }

    public void SetADType(AutoConfig.eADType adType)
    {
        _adType = adType;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other || !other.CompareTag("Player"))
        {
            return;
        }

        if (_enterBlock)
        {
            return;
        }

        _enterBlock = true;
        switch (_adType)
        {
            case AutoConfig.eADType.HarvestPlant:
                Singleton<UIManager>.Instance.ShowLayer<OneClickSellDialog>(eUIType.GahterCropsDialog);
                break;
            case AutoConfig.eADType.HarvestTree:
                Singleton<UIManager>.Instance.ShowLayer<OneClickSellDialog>(eUIType.GatherFruitsDialog);
                break;
            case AutoConfig.eADType.Sell:
                // The flag is already set by this point, so an empty backpack skips the sell
                // dialog for the whole visit.
                if (Singleton<MoneyMgr>.Instance.GetBackpackItem().Count > 0)
                {
                    Singleton<UIManager>.Instance.ShowLayer<OneClickSellDialog>(eUIType.SellInventoryDialog);
                }

                break;
            case AutoConfig.eADType.CollectWarehouse:
                Singleton<UIManager>.Instance.ShowLayer<OneClickSellDialog>(eUIType.GatherWarehouseDialog);
                break;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other || !other.CompareTag("Player"))
        {
            return;
        }

        _enterBlock = false;
    }
}
