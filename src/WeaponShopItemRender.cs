/*
 * Renders one weapon shop entry and handles its button. Unowned weapons show a price and are
 * bought on click; owned ones show a select or selected label and are selected on click. Gold and
 * diamond purchases happen immediately. AD weapons need as many watched videos as the configured
 * price, counted in adRemainingCount on the config and saved through WeaponMgr after each video.
 * Start captures the main-thread context and starts an endless rotation of the light image, and
 * reward callbacks post their UI work back through that context.
 */
using System.Collections.Generic;
using System.Threading;
using DG.Tweening;
using Farm.NetRequest;
using MEvent;
using UnityEngine;
using UnityEngine.UI;

public class WeaponShopItemRender : MonoBehaviour
{
    public Image imgLight;
    public Image imgWeapon;
    public Button btnBuy;

    public Image imgCoin;
    public Text textPrice;
    public Text textName;

    private Tweener _tweenLight = null;

    private AutoConfig.o_config_weaponShop _configWeapon;
    /// <summary>
    /// Captured in Start; OnReward posts GetWeapon and price-label updates through it.
    /// </summary>
    private SynchronizationContext context; //主线程Context

    void Start()
    {
        context = SynchronizationContext.Current;

        // Adds a full 360-degree turn over 20 seconds. Linear easing with -1 loops makes the light
        // spin at constant speed indefinitely until OnDestroy kills the tween.
        _tweenLight = imgLight.transform.DOLocalRotate(new Vector3(0, 0, 360), 20, RotateMode.WorldAxisAdd);
        _tweenLight.SetEase(Ease.Linear);
        _tweenLight.SetLoops(-1);
    }

    private void OnDestroy()
    {
        _tweenLight.Kill(false);
    }

    public void SetConfig(AutoConfig.o_config_weaponShop config)
    {
        if (config == null)
        {
            return;
        }

        _configWeapon = config;
        UpdateItemRender();
        UpdatePriceInfo();
    }

    private void UpdateItemRender()
    {
        if (_configWeapon == null)
        {
            return;
        }

        if (!Singleton<WeaponMgr>.Instance.HasWeapon(_configWeapon.id))
        {
            Debug.Log("weapon is : " + _configWeapon.id);
            Sprite icon = AssetBundleMgr.LoadResUI<Sprite>(eUIType.WeaponShopView, _configWeapon.unlockIcon);
            if (icon != null)
            {
                imgWeapon.sprite = icon;
                imgWeapon.SetNativeSize();
            }

            imgCoin.gameObject.SetActive(true);
            imgCoin.sprite = UITools.GetCoinIcon(_configWeapon.coinType);
            // AD weapons show progress as watched/needed, for example "2/5"; other currencies show
            // the plain price.
            textPrice.text = _configWeapon.coinType == AutoConfig.eCoinType.AD
                ? $"{_configWeapon.adRemainingCount}/{_configWeapon.price}"
                : _configWeapon.price.ToString();
            textPrice.transform.localPosition =
                new Vector3(_configWeapon.coinType == AutoConfig.eCoinType.AD ? 55 : 35, 0, 0);
            textPrice.alignment = TextAnchor.MiddleLeft;
        }
        else
        {
            Debug.Log("weapon is not : " + _configWeapon.id);
            Sprite icon = AssetBundleMgr.LoadResUI<Sprite>(eUIType.WeaponShopView, _configWeapon.icon);
            if (icon != null)
            {
                imgWeapon.sprite = icon;
                imgWeapon.SetNativeSize();
            }

            imgCoin.gameObject.SetActive(false);
            // An owned weapon is labelled selected or selectable by comparing its id with
            // WeaponMgr's current weapon id.
            if (_configWeapon.id == Singleton<WeaponMgr>.Instance.GetCurrentWeaponId())
            {
                textPrice.text = "已选择";
            }
            else
            {
                textPrice.text = "选择";
            }

            textPrice.transform.localPosition = new Vector3(0, 0, 0);
            textPrice.alignment = TextAnchor.MiddleCenter;
        }


        textName.text = _configWeapon.name;
        // Listeners are cleared first so repeated SetConfig calls leave a single buy handler.
        btnBuy.onClick.RemoveAllListeners();
        btnBuy.onClick.AddListener(OnBuyWeapon);
    }

    private void OnBuyWeapon()
    {
        if (_configWeapon == null)
        {
            return;
        }

        if (!Singleton<WeaponMgr>.Instance.HasWeapon(_configWeapon.id))
        {
            switch (_configWeapon.coinType)
            {
                case AutoConfig.eCoinType.Gold:
                    // The weapon is granted only when ConsumeGold succeeds; otherwise a
                    // not-enough-gold tip appears.
                    if (Singleton<MoneyMgr>.Instance.ConsumeGold(_configWeapon.price))
                    {
                        GetWeapon();
                    }
                    else
                    {
                        Singleton<CommonTipCtrl>.Instance.ShowTip("金币不足!");
                    }

                    break;
                case AutoConfig.eCoinType.Diamond:
                    if (Singleton<MoneyMgr>.Instance.ConsumeDiamond(_configWeapon.price))
                    {
                        GetWeapon();
                    }
                    else
                    {
                        Singleton<CommonTipCtrl>.Instance.ShowTip("钻石不足!");
                    }

                    break;
                case AutoConfig.eCoinType.AD:
                    Dictionary<string, object> kv = new Dictionary<string, object>();
                    TalkingDataSDK.OnEvent("商城-武器-广告点击", kv);

                    // Video completion calls OnReward, which counts one watched video rather than
                    // buying outright.
                    Singleton<ADMgr>.Instance.ShowVideoSimplicity(OnReward);
                    break;
            }
        }
        else
        {
            Singleton<WeaponMgr>.Instance.SelectWeapon(_configWeapon.id);
            //关闭UI页面
            Singleton<EventSystem>.Instance.FireNextFrame(eEventType.CloseView, eUIType.ShopView);
        }
    }

    private void UpdatePriceInfo()
    {
        // Only unowned AD weapons have a progress label to refresh; other entries are left
        // unchanged.
        if (_configWeapon != null && _configWeapon.coinType == AutoConfig.eCoinType.AD &&
            !Singleton<WeaponMgr>.Instance.HasWeapon(_configWeapon.id))
        {
            textPrice.text = $"{_configWeapon.adRemainingCount}/{_configWeapon.price}";
        }
    }

    void OnReward()
    {
        if (_configWeapon == null)
        {
            return;
        }

        // Example: price 3 and a count of 2 becomes 3, which meets the price, so the count resets
        // to 0, is saved and the weapon is granted. Starting from 1, the count becomes 2 and only
        // the label updates.
        _configWeapon.adRemainingCount++;
        if (_configWeapon.adRemainingCount >= _configWeapon.price)
        {
            _configWeapon.adRemainingCount = 0;
            Singleton<WeaponMgr>.Instance.SaveAdRemaining(_configWeapon.id, _configWeapon);
            //当前线程切换到主线程
            context.Post(t =>
            {
                GetWeapon();
            }, null);
        }
        else
        {
            Singleton<WeaponMgr>.Instance.SaveAdRemaining(_configWeapon.id, _configWeapon);
            context.Post(t => UpdatePriceInfo(), null);
        }

        // The ad report and analytics event are sent for every watched video, whether or not it
        // completed the purchase.
        StartCoroutine(GameNetMgr.SendADReward(7, "", 1016, 102, 1, 0, ""));
        Dictionary<string, object> kv = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("商城-武器-广告点击", kv);
    }

    private void GetWeapon()
    {
        // Unlocking also selects the weapon and queues the reward dialog for the next frame with
        // the weapon's icon and amount 1.
        Singleton<WeaponMgr>.Instance.UnlockWeapon(_configWeapon.id);
        Singleton<WeaponMgr>.Instance.SelectWeapon(_configWeapon.id);
        Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowRewardDialog, eCommonRewardType.Weapon,
            _configWeapon.icon, 1);
    }

    private void OnApplicationPause(bool focus)
    {
        // Unity passes false when the app resumes, so the AD progress label is redrawn on return.
        if (!focus)
        {
            UpdatePriceInfo();
        }
    }
}
