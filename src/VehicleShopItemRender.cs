/*
 * Drives one card in the vehicle shop. It shows the vehicle's art, name, and either a price or its
 * selection state, and it handles the buy/select button. SetConfig stores the config and redraws.
 * Unowned vehicles show the unlock icon, a coin icon and the price; owned ones show the normal
 * icon and "选择" or "已选择" based on VehicleMgr's current id. Gold and diamond purchases go through
 * MoneyMgr before unlocking and selecting. Ad-priced vehicles count rewarded videos in
 * adRemainingCount until the count reaches price. All ownership checks reread VehicleMgr, so a
 * redraw after a change shows the new state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using static AutoConfig;
using MEvent;
using Farm.NetRequest;

public class VehicleShopItemRender : MonoBehaviour
{
    public Image imgLight;
    public Image imgVehicle;
    public Button btnBuy;
    public Image imgCoin;
    public Text textPrice;
    public Text textName;
    Tweener _tweenLight;
    System.Threading.SynchronizationContext context;
    private o_config_vehicleShop _configVehicle;

    void Start()
    {
        // OnReward sends its UI work through this captured context.
        context = System.Threading.SynchronizationContext.Current;
        // The light turns 360 degrees every 20 seconds, linear and looping forever, until
        // OnDestroy kills it.
        _tweenLight = this.imgLight.transform.DOLocalRotate(new Vector3(0f, 0f, 360f), 20, RotateMode.WorldAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
    }

    void OnDestroy()
    {
        _tweenLight?.Kill();
    }

    public void SetConfig(o_config_vehicleShop config)
    {
        if (config == null)
            return;

        _configVehicle = config;

        UpdateItemRender();
        UpdatePriceInfo();
    }

    private void UpdateItemRender()
    {
        if (_configVehicle == null)
            return;
        if (!VehicleMgr.Instance.HasVehicle(_configVehicle.id))
        {
            var spriteVehicle = AssetBundleMgr.LoadResUI<Sprite>(eUIType.VehicleShopView, _configVehicle.unlockIcon);
            if (spriteVehicle != null)
            {
                this.imgVehicle.sprite = spriteVehicle;
                this.imgVehicle.SetNativeSize();
            }
            //没拥有，显示价格
            imgCoin.gameObject.SetActive(true);

            imgCoin.sprite = UITools.GetCoinIcon(_configVehicle.coinType);

            // Ad vehicles show progress such as "1/3" (one of three videos watched); gold and
            // diamond show only the price. Text x is 55 for ad prices and 35 otherwise.
            this.textPrice.text = (_configVehicle.coinType == eCoinType.AD) ? this.textPrice.text = $"{_configVehicle.adRemainingCount}/{_configVehicle.price}" : _configVehicle.price.ToString();
            this.textPrice.transform.localPosition = new Vector3(_configVehicle.coinType == eCoinType.AD ? 55 : 35, 0f, 0f);
            this.textPrice.alignment = TextAnchor.MiddleLeft;
        }
        else
        {
            var spriteVehicle = AssetBundleMgr.LoadResUI<Sprite>(eUIType.VehicleShopView, _configVehicle.icon);
            if (spriteVehicle != null)
            {
                this.imgVehicle.sprite = spriteVehicle;
                this.imgVehicle.SetNativeSize();
            }
            //拥有，显示选择
            imgCoin.gameObject.SetActive(false);
            this.textPrice.transform.localPosition = new Vector3(0f, 0f, 0f);
            this.textPrice.alignment = TextAnchor.MiddleCenter;

            if (_configVehicle.id == VehicleMgr.Instance.GetCurrentVehicleId())
                this.textPrice.text = "已选择";
            else
                this.textPrice.text = "选择";
        }
        this.textName.text = _configVehicle.name;
        // Clearing listeners before adding keeps each redraw from adding another OnBuyVehicle call
        // per click.
        this.btnBuy.onClick.RemoveAllListeners();
        this.btnBuy.onClick.AddListener(this.OnBuyVehicle);
    }

    /// 购买或者选择
    void OnBuyVehicle()
    {
        if (_configVehicle == null)
            return;

        if (!VehicleMgr.Instance.HasVehicle(_configVehicle.id))
        {
            //先购买
            switch (_configVehicle.coinType)
            {
                case eCoinType.Gold:
                    // Only a successful ConsumeGold grants the vehicle; a failure shows a tip and
                    // leaves state unchanged.
                    if (MoneyMgr.Instance.ConsumeGold(_configVehicle.price))
                    {
                        GetVehicle();
                    }
                    else
                        CommonTipCtrl.Instance.ShowTip("金币不足!");
                    break;
                case eCoinType.Diamond:
                    if (MoneyMgr.Instance.ConsumeDiamond(_configVehicle.price))
                    {
                        GetVehicle();
                    }
                    else
                        CommonTipCtrl.Instance.ShowTip("钻石不足!");
                    break;
                case eCoinType.AD:
                    //点击观看视频按钮
                    var dic = new Dictionary<string, object>();
                    TalkingDataSDK.OnEvent("商城-载具-广告点击", dic);
                    // The vehicle is not granted here; OnReward handles the count once the video
                    // has finished.
                    ADMgr.Instance.ShowVideoSimplicity(OnReward);
                    break;
            }
        }
        else
        {
            //购买拿到，选择
            VehicleMgr.Instance.SelectVehicle(_configVehicle.id);
            // Selecting an owned vehicle also closes the shop one frame later.
            EventSystem.Instance.FireNextFrame(eEventType.CloseView, eUIType.ShopView);
        }
    }

    private void UpdatePriceInfo()
    {
        // Only ad-priced vehicles need a redraw here, because their label holds the changing view
        // count.
        if (_configVehicle != null && _configVehicle.coinType == eCoinType.AD)
        {
            UpdateItemRender();
        }
    }

    private void OnReward()
    {
        if (_configVehicle == null)
            return;
        // Worked example with price 2: a count of 0 becomes 1, which is less than 2, so it is
        // saved and the label redrawn. The next reward makes the count 2, which is not less than
        // 2, so it resets to 0, is saved, and the vehicle is granted.
        if (++_configVehicle.adRemainingCount < _configVehicle.price)
        {
            VehicleMgr.Instance.SaveAdRemaining(_configVehicle.id, _configVehicle);
            // Redraw and GetVehicle both run through the context captured in Start.
            context.Post(t => UpdatePriceInfo(), null);
        }
        else
        {
            _configVehicle.adRemainingCount = 0;
            VehicleMgr.Instance.SaveAdRemaining(_configVehicle.id, _configVehicle);
            context.Post(t => GetVehicle(), null);
        }
        // Sends the reward report as a coroutine; unlike the skin card, every argument here is a
        // fixed value.
        StartCoroutine(GameNetMgr.SendADReward(7, "", 1007, 102, 1, 0, ""));
        var dic = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("商城-载具-广告点击", dic);
    }

    private void GetVehicle()
    {
        // The unlock has to come first, because SelectVehicle returns early for ids not yet owned.
        VehicleMgr.Instance.UnlockVehicle(_configVehicle.id);
        VehicleMgr.Instance.SelectVehicle(_configVehicle.id);
        EventSystem.Instance.FireNextFrame(eEventType.ShowRewardDialog, eCommonRewardType.Vehicle, _configVehicle.icon, 1);
    }

    /// <summary>
    /// Unity passes the pause state, so false means the app has resumed, and the ad progress label
    /// is refreshed.
    /// </summary>
    void OnApplicationPause(bool focus)
    {
        if (focus == false)
        {
            UpdatePriceInfo();
        }
    }
}
