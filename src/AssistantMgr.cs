/// <summary>
/// The one-click helpers OneClickSellDialog grants after an ad.
/// </summary>
public class AssistantMgr : Singleton<AssistantMgr>
{
    /// <summary>
    /// Called every frame by LogicManager; the helpers all run at once, so nothing is pending.
    /// </summary>
    public void OnUpdate()
    {
    }

    /// <summary>
    /// Harvests every joined crop field that is ripe (the others ignore the call).
    /// </summary>
    public void OneKeyHarvestPlant()
    {
        foreach (PlantUnionBlock union in Singleton<WorldMgr>.Instance.GetAllPlantUnionBlock())
        {
            union.HarvestPlantBlock();
        }
    }

    /// <summary>
    /// Shakes every fruit tree off its cooldown. TreeCtrl keeps trees of earlier scene loads,
    /// which are destroyed: those are skipped.
    /// </summary>
    public void OnekeyHarvestTree()
    {
        foreach (Tree tree in Singleton<TreeCtrl>.Instance.GetTrees())
        {
            if (tree != null)
            {
                tree.OnHarvest();
            }
        }
    }

    /// <summary>
    /// Sells the whole backpack at shop prices; MoneyMgr fires SellAllItem with the total and
    /// MainView pays it out as coins.
    /// </summary>
    public void OneKeySell()
    {
        Singleton<MoneyMgr>.Instance.SellAllItem();
    }

    public void OneKeyCollectWarehouse()
    {
        Singleton<MoneyMgr>.Instance.GetAllWarehouseResource();
    }
}
