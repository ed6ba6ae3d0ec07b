/*
 * Fills the vehicle shop scroll view with one cloned item card per entry in the vehicle shop
 * config map. Each config gets its saved ad-watch count restored from VehicleMgr before SetConfig
 * draws the card. Destroying the view releases the asset bundle assets loaded for it.
 */
using UnityEngine;
using UnityEngine.UI;
using static AutoConfig;

public class VehicleShopView : MonoBehaviour
{
    [SerializeField] VehicleShopItemRender itemRender;
    [SerializeField] ScrollRect rect;

    void Start()
    {
        InitSVVehicle();
    }

    void OnDestroy()
    {
        AssetBundleMgr.DisposeAsset(eUIType.VehicleShopView);
    }

    void InitSVVehicle()
    {
        var vehicleList = Singleton<AutoConfig>.Instance.o_config_vehicleShop_map;
        foreach (var item in vehicleList)
        {
            // itemRender is a template; each clone is activated after instantiation, so the
            // template can stay hidden.
            var goRender = Instantiate(itemRender.gameObject);
            goRender.SetActive(true);
            goRender.transform.SetParent(this.rect.content, false);
            var render = goRender.GetComponent<VehicleShopItemRender>();
            if (render != null)
            {
                o_config_vehicleShop config = item.Value;

                var adRemaining = VehicleMgr.Instance.GetAdRemaining(config.id);
                if (adRemaining != null)
                {
                    // The restored count is written onto the map's own config object, so the card
                    // and later readers share it.
                    config.adRemainingCount = adRemaining.adRemainingCount;
                }

                render.SetConfig(config);
            }
        }
    }
}
