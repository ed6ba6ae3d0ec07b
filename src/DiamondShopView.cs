/*
 * Fills the diamond shop scroll list at start with one cloned item per diamond shop config entry.
 * On destroy it releases the view's UI asset bundle, which holds the icons the items loaded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static AutoConfig;

public class DiamondShopView : MonoBehaviour
{
    [SerializeField] DiamondShopItemRender itemRender;
    [SerializeField] ScrollRect rect;

    private void Start()
    {
        InitSVDiamond();
    }

    private void OnDestroy()
    {
        AssetBundleMgr.DisposeAsset(eUIType.DiamondShopView);
    }

    void InitSVDiamond()
    {
        var coins = Singleton<AutoConfig>.Instance.o_config_diamondShop_map.GetEnumerator();
        while (coins.MoveNext())
        {
            var config = coins.Current.Value;
            var obj = UnityEngine.Object.Instantiate(itemRender.gameObject);
            obj.SetActive(true);
            // Passing false keeps the clone's local layout values under the scroll content.
            obj.transform.SetParent(rect.content, false);
            var item = obj.GetComponent<DiamondShopItemRender>();
            if (item != null)
            {
                item.SetConfig(config);
            }
        }
    }
}
