/*
 * Builds the skin shop list by cloning one item card for each entry in the skin shop config map
 * and placing it under the scroll view's content. Before each card is configured, saved ad-watch
 * progress from SkinMgr is copied into its config. On destroy, the view's asset bundle assets are
 * released.
 */
using UnityEngine;
using UnityEngine.UI;

using static AutoConfig;
using MEvent;

public class SkinShopView : MonoBehaviour
{
    [SerializeField] SkinShopItemRender itemRender;
    [SerializeField] ScrollRect rect;

    void Start()
    {
        InitSVSkin();
    }

    void OnDestroy()
    {
        AssetBundleMgr.DisposeAsset(eUIType.SkinShopView);
    }

    void InitSVSkin()
    {
        var skinList = Singleton<AutoConfig>.Instance.o_config_skinShop_map;
        foreach (var item in skinList)
        {
            // The serialized itemRender acts as a template; each clone is activated explicitly, so
            // the template itself can stay inactive.
            var goRender = Instantiate(itemRender.gameObject);
            goRender.SetActive(true);
            goRender.transform.SetParent(this.rect.content, false);
            var render = goRender.GetComponent<SkinShopItemRender>();
            if (render != null)
            {
                o_config_skinShop config = item.Value;

                var adRemaining = SkinMgr.Instance.GetAdRemaining(config.id);
                if (adRemaining != null)
                {
                    // This writes into the config object held by the map, so the restored count
                    // stays visible to later reads.
                    config.adRemainingCount = adRemaining.adRemainingCount;
                }

                render.SetConfig(config);
            }
        }
    }
}
