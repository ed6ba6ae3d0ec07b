/*
 * Builds the gold shop scroll list at start by cloning the item template once per gold shop config
 * entry and passing each clone its config. On destroy it disposes the GoldShopView asset bundle
 * that the item icons come from.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoldShopView : MonoBehaviour
{
    [SerializeField] GoldShopItemRender itemRender;
    [SerializeField] ScrollRect rect;

    private void Start()
    {
        InitSVGold();
    }

    private void OnDestroy()
    {
        AssetBundleMgr.DisposeAsset(eUIType.GoldShopView);
    }

    void InitSVGold()
    {
        var coins = Singleton<AutoConfig>.Instance.o_config_goldShop_map.GetEnumerator();
        while (coins.MoveNext())
        {
            var config = coins.Current.Value;
            var obj = UnityEngine.Object.Instantiate(itemRender.gameObject);
            obj.SetActive(true);
            obj.transform.SetParent(rect.content, false);
            var item = obj.GetComponent<GoldShopItemRender>();
            if (item != null)
            {
                item.SetConfig(config);
            }
        }
    }
}
