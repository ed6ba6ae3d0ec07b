/*
 * Drives one card in the skin shop. The card shows a skin's art, name, and either a price or its
 * selection state, and it handles the card's button. SetConfig stores the config and redraws. An
 * unowned skin shows its unlock icon with a coin icon and price; an owned skin shows its normal
 * icon and "选择" or "已选择". Gold and diamond prices are spent through MoneyMgr and then the skin is
 * unlocked and selected. Ad-priced skins play a rewarded video and count views in adRemainingCount
 * until the count reaches price. Ownership and selection are reread from SkinMgr on each redraw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static AutoConfig;
using MEvent;
using Farm.NetRequest;

public class SkinShopItemRender : MonoBehaviour
{
    public Image imgLight;
    public Image imgVehicle;
    public Button btnBuy;
    public Image imgCoin;
    public Text textPrice;
    public Text textName;
    Tweener _tweenLight;
    System.Threading.SynchronizationContext context;
    private o_config_skinShop _configSkin;

    void Start()
    {
        // OnReward routes its UI work through this captured context.
        context = System.Threading.SynchronizationContext.Current;
        // Spins the light one full turn every 20 seconds at linear speed, looping without end;
        // OnDestroy kills the tween.
        _tweenLight = this.imgLight.transform.DOLocalRotate(new Vector3(0f, 0f, 360f), 20, RotateMode.WorldAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
    }

    void OnDestroy()
    {
        _tweenLight?.Kill();
    }

    public void SetConfig(o_config_skinShop config)
    {
        if (config == null)
            return;

        _configSkin = config;

        UpdateItemRender();
        UpdatePriceInfo();
    }

    private void UpdateItemRender()
    {
        if (_configSkin == null)
            return;
        if (!SkinMgr.Instance.HasSkin(_configSkin.id))
        {
            var spriteSkin = AssetBundleMgr.LoadResUI<Sprite>(eUIType.SkinShopView, _configSkin.unlockIcon);
            if (spriteSkin != null)
            {
                this.imgVehicle.sprite = spriteSkin;
                this.imgVehicle.SetNativeSize();
            }
            //没拥有，显示价格
            imgCoin.gameObject.SetActive(true);
            imgCoin.sprite = UITools.GetCoinIcon(_configSkin.coinType);
            // Ad skins read watched/needed, e.g. "2/5" after two of five videos; other currencies
            // show just the price. Ad text sits at x 55, other text at x 35.
            this.textPrice.text = (_configSkin.coinType == eCoinType.AD) ? this.textPrice.text = $"{_configSkin.adRemainingCount}/{_configSkin.price}" : _configSkin.price.ToString();
            this.textPrice.transform.localPosition = new Vector3(_configSkin.coinType == eCoinType.AD ? 55 : 35, 0f, 0f);
            this.textPrice.alignment = TextAnchor.MiddleLeft;

        }
        else
        {
            var spriteSkin = AssetBundleMgr.LoadResUI<Sprite>(eUIType.SkinShopView, _configSkin.icon);
            if (spriteSkin != null)
            {
                this.imgVehicle.sprite = spriteSkin;
                this.imgVehicle.SetNativeSize();
            }
            //拥有，显示选择
            imgCoin.gameObject.SetActive(false);
            this.textPrice.transform.localPosition = new Vector3(0f, 0f, 0f);
            this.textPrice.alignment = TextAnchor.MiddleCenter;

            if (_configSkin.id == SkinMgr.Instance.GetCurrentSkinId())
                this.textPrice.text = "已选择";
            else
                this.textPrice.text = "选择";
        }
        this.textName.text = _configSkin.name;
        // Clearing first stops repeated redraws from stacking OnBtnBuy handlers, so one click
        // makes one purchase attempt.
        this.btnBuy.onClick.RemoveAllListeners();
        this.btnBuy.onClick.AddListener(this.OnBtnBuy);
    }

    /// 购买或者选择
    void OnBtnBuy()
    {
        if (_configSkin == null)
            return;

        if (!SkinMgr.Instance.HasSkin(_configSkin.id))
        {
            //先购买
            switch (_configSkin.coinType)
            {
                case eCoinType.Gold:
                    // The skin is granted only when ConsumeGold returns true; otherwise a tip is
                    // shown and nothing changes.
                    if (MoneyMgr.Instance.ConsumeGold(_configSkin.price))
                    {
                        GetSkin();
                    }
                    else
                        CommonTipCtrl.Instance.ShowTip("金币不足!");
                    break;
                case eCoinType.Diamond:
                    if (MoneyMgr.Instance.ConsumeDiamond(_configSkin.price))
                    {
                        GetSkin();
                    }
                    else
                        CommonTipCtrl.Instance.ShowTip("钻石不足!");
                    break;
                case eCoinType.AD:
                    //点击观看视频按钮
                    var dic = new Dictionary<string, object>();
                    TalkingDataSDK.OnEvent("商城-皮肤-广告点击", dic);
                    // Nothing is granted at this point; OnReward does the counting after the
                    // video.
                    ADMgr.Instance.ShowVideoSimplicity(OnReward);
                    break;
            }
        }
        else
        {
            //购买拿到，选择
            SkinMgr.Instance.SelectSkin(_configSkin.id);
            // After selecting an owned skin, the whole shop is closed one frame later.
            EventSystem.Instance.FireNextFrame(eEventType.CloseView, eUIType.ShopView);
        }
    }

    private void OnReward()
    {
        if (_configSkin == null)
            return;
        // Worked example with price 3: a count of 1 becomes 2, which is less than 3, so it is
        // saved and redrawn. A count of 2 becomes 3, which is not less than 3, so it resets to 0,
        // is saved, and the skin is granted. The count lives on the config object shared with the
        // config map.
        if (++_configSkin.adRemainingCount < _configSkin.price)
        {
            SkinMgr.Instance.SaveAdRemaining(_configSkin.id, _configSkin);
            // The redraw and GetSkin run through the context captured in Start rather than
            // directly inside the callback.
            context.Post(t => UpdatePriceInfo(), null);
        }
        else
        {
            _configSkin.adRemainingCount = 0;
            SkinMgr.Instance.SaveAdRemaining(_configSkin.id, _configSkin);
            context.Post(t => GetSkin(), null);
        }

        // Reports the reward over the network in a coroutine, passing this skin's id.
        StartCoroutine(GameNetMgr.SendADReward(7, "", 1008, 102, _configSkin.id, 2, ""));

        var dic = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("商城-皮肤-广告完成", dic);
    }

    private void GetSkin()
    {
        // The unlock must come before the select, because SelectSkin ignores ids that are not
        // owned.
        SkinMgr.Instance.UnlockSkin(_configSkin.id);
        SkinMgr.Instance.SelectSkin(_configSkin.id);
        EventSystem.Instance.FireNextFrame(eEventType.ShowRewardDialog, eCommonRewardType.Skin, _configSkin.icon, 1);
    }

    private void UpdatePriceInfo()
    {
        if(_configSkin!=null && _configSkin.coinType == eCoinType.AD)
        {
            UpdateItemRender();
        }
    }

    /// <summary>
    /// Unity passes the pause state here, so false means the app has resumed; the ad price is
    /// redrawn at that point.
    /// </summary>
    void OnApplicationPause(bool focus)
    {
        if (focus == false)
        {
            UpdatePriceInfo();
        }
    }
}
