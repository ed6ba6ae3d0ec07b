/*
 * Builds the weapon shop list by cloning a template item for each weapon config, loading saved ad
 * progress into each config before rendering it. Destroying the view releases the WeaponShopView
 * UI bundle that its items load icons from.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponShopView : MonoBehaviour
{
    [SerializeField] private WeaponShopItemRender itemRender;
    [SerializeField] private ScrollRect rect;

    void Start()
    {
        InitSVWeapon();
    }

    private void OnDestroy()
    {
        AssetBundleMgr.DisposeAsset(eUIType.WeaponShopView);
    }

    private void InitSVWeapon()
    {
        var enumerator = Singleton<AutoConfig>.Instance.o_config_weaponShop_map.GetEnumerator();
        while (enumerator.MoveNext())
        {
            AutoConfig.o_config_weaponShop config = enumerator.Current.Value;
            GameObject obj = Instantiate(itemRender.gameObject);
            obj.SetActive(true);
            obj.transform.SetParent(rect.content, false);
            WeaponShopItemRender item = obj.GetComponent<WeaponShopItemRender>();
            if (item == null)
            {
                continue;
            }

            // Saved progress overwrites adRemainingCount on the config handed to the item, so the
            // counter resumes where earlier videos left it. With no saved entry, the config's
            // current count stays.
            var adRemaining = Singleton<WeaponMgr>.Instance.GetAdRemaining(config.id);
            if (adRemaining != null)
            {
                config.adRemainingCount = adRemaining.adRemainingCount;
            }

            item.SetConfig(config);
        }
    }
}
