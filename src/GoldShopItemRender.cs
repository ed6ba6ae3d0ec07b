/*
 * Drives one gold shop entry. SetConfig shows the icon, the gold amount and the price and wires
 * the buy button, and a light image spins while the item exists. Only diamond-priced entries act
 * on buy: when MoneyMgr.ConsumeDiamond succeeds, a gold reward dialog event is fired for the next
 * frame.
 */
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class GoldShopItemRender : MonoBehaviour
{
    public Image imgLight;
    public Image imgGold;
    public Button btnBuy;
    public Text textGold;
    public Text textPrice;

    private Tweener _tweenLight;
    private AutoConfig.o_config_goldShop _configGold;

    void Start()
    {
        _tweenLight = imgLight.transform.DOLocalRotate(new Vector3(0, 0, 360), 20, RotateMode.FastBeyond360);
        _tweenLight.SetEase(Ease.Linear);
        _tweenLight.SetLoops(-1);
    }

    private void OnDestroy()
    {
        _tweenLight.Kill();
    }

    public void SetConfig(AutoConfig.o_config_goldShop config)
    {
        if (config == null) return;
        _configGold = config;
        var icon = AssetBundleMgr.LoadResUI<Sprite>(eUIType.GoldShopView, config.icon);
        if (icon != null)
        {
            imgGold.sprite = icon;
            imgGold.SetNativeSize();
        }

        textGold.text = config.gold.ToString();
        textPrice.text = config.price.ToString();
        // Removes earlier listeners so that repeated SetConfig calls leave a single buy handler.
        btnBuy.onClick.RemoveAllListeners();
        btnBuy.onClick.AddListener(OnBtnBuy);
    }


    private void OnBtnBuy()
    {
        if (_configGold == null)
            return;
        switch (_configGold.coinType)
        {
            case AutoConfig.eCoinType.Gold:
                break;
            case AutoConfig.eCoinType.Diamond:
                // Nothing is fired when ConsumeDiamond returns false. Gold is not added here; the
                // amount is carried by the ShowRewardDialog event.
                if (Singleton<MoneyMgr>.Instance.ConsumeDiamond(_configGold.price))
                {
                    Singleton<MEvent.EventSystem>.Instance.FireNextFrame(eEventType.ShowRewardDialog,
                        eCommonRewardType.Gold, _configGold.icon, _configGold.gold);
                }

                break;
            case AutoConfig.eCoinType.AD:

                break;
        }
    }
}
