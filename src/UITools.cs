using UnityEngine;

public static class UITools
{
    /// <summary>
    /// The price icon of a shop cell: gold is the gold item's icon plant_icon/10000; diamond and ad
    /// are rsl_other/diamond and rsl_other/ad. Null for any other value or a missing sprite.
    /// </summary>
    public static Sprite GetCoinIcon(AutoConfig.eCoinType coinType)
    {
        switch (coinType)
        {
            case AutoConfig.eCoinType.Gold:
                return AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.PlantIcon, "10000");
            case AutoConfig.eCoinType.Diamond:
                return AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslOther, "diamond");
            case AutoConfig.eCoinType.AD:
                return AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslOther, "ad");
            default:
                return null;
        }
    }
}
