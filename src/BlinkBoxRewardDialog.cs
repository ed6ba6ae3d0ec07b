/*
 * Shows a blink box reward and hands it out, either free, after a rewarded video, or doubled after
 * a video. SetRewardBlinkBoxId is the entry point: it looks up the box config, then
 * SetRewardBlinkBox picks the icon, the count and which buttons to show. A two-second timer later
 * reveals a close-style button. Vehicle, skin, weapon and strength boxes are handled in
 * OnRewardUI's switch, while gold, diamond and plant boxes, the only doubleable types, are paid
 * out through OnShowAni. Ad callbacks reach OnRewardUI through the SynchronizationContext captured
 * in InitUI.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Threading;
using System.Collections.Generic;
using Farm.NetRequest;
using MEvent;

public class BlinkBoxRewardDialog : DialogBase
{
    [SerializeField]
    private Image ImgLight;
    [SerializeField]
    private Image ImgItem;
    [SerializeField]
    private Text  TextNum;
    [SerializeField]
    private Button BtnRward;
    [SerializeField]
    private Image ImageAdGuide;
    [SerializeField]
    private Button BtnCommon;
    [SerializeField]
    private Button BtnCommonReward;
    [SerializeField]
    private Button BtnMultiReward;

    /// <summary>
    /// Captured in InitUI and used by OnReward, so InitUI must have run before any ad callback
    /// arrives.
    /// </summary>
    private SynchronizationContext context;
    private Vector3 _position = new Vector3(0f, 0f, 0f);

    Tweener _tweenLight;

    private int _rewardNum;
    private int _blinkboxId;
    private int _blockId;
    /// <summary>
    /// True only when the box config has state 0 and no PlayerPrefs key exists yet for this box id;
    /// BtnRward then grants the reward without a video.
    /// </summary>
    private bool _isFree;
    /// <summary>
    /// Set per type in SetRewardBlinkBox and true for Gold, Diamond and Plant. It decides whether
    /// the multi button appears and which button ShowCloseBtn reveals.
    /// </summary>
    private bool _canBeDoubled;
    /// <summary>
    /// Set by whichever button the player pressed before the grant; when true, OnShowAni pays twice
    /// the gold, diamond or plant amount.
    /// </summary>
    private bool _isDoubleReward;

    /// <summary>
    /// Filled by SetRewardBlinkBoxId; every reward and display method reads its type, blinkId, num
    /// and state.
    /// </summary>
    private AutoConfig.o_config_blinkBox configBlinkBox;

    protected override void InitUI()
    {
        context = SynchronizationContext.Current;

        // Spins the light one full turn every 20 seconds, linearly and with endless loops (-1),
        // which is why OnDestroy has to kill it.
        _tweenLight = ImgLight.transform.DOLocalRotate(new Vector3(0f, 0f, 360f), 20.0f, RotateMode.LocalAxisAdd)
         .SetEase(Ease.Linear).SetLoops(-1);

        // Killing any pending timer for this owner first keeps a single close-button timer per
        // dialog; the launch schedules ShowCloseBtn after a two-second delay.
        Singleton<TimerManager>.Instance.Kill(eTimerName.CloseBtnShow, this);
        Singleton<TimerManager>.Instance.Launch(eTimerName.CloseBtnShow, TimeUtils.GetTimerDelay(2.0f), 1, 1, this, ShowCloseBtn);
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Without these two calls, the endless tween and the pending timer would keep targeting a
        // destroyed dialog.
        _tweenLight.Kill();
        Singleton<TimerManager>.Instance.Kill(eTimerName.CloseBtnShow, this);
    }

    protected override void InitEvent()
    {
        BtnRward.onClick.AddListener(OnBtnReward);
        BtnCommon.onClick.AddListener(OnBtnCommon);
        BtnCommonReward.onClick.AddListener(OnBtnCommonReward);
        BtnMultiReward.onClick.AddListener(OnBtnMultiReward);
    }
    /// <summary>
    /// Pays the single amount without a video. Only OnShowAni runs here, so there is no
    /// SendADReward call and no unlock switch. That is enough because this button is shown only for
    /// doubleable types, and OnShowAni handles all of them.
    /// </summary>
    private void OnBtnCommonReward()
    {
        _isDoubleReward = false;
        OnShowAni();
        Singleton<InterstitialPlugin>.Instance.showInterstitialAd();
        Close();
    }

    /// <summary>
    /// Doubling is set before the video starts, so OnReward, which arrives later, pays twice the
    /// amount.
    /// </summary>
    private void OnBtnMultiReward()
    {
        _isDoubleReward = true;
        var datas = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("盲盒-领取", datas);

        Singleton<ADMgr>.Instance.ShowVideoSimplicity(OnReward);
    }

    /// <summary>
    /// Shows an interstitial and closes with no reward at all; it appears instead of
    /// BtnCommonReward for non-doubleable types.
    /// </summary>
    private void OnBtnCommon()
    {
        Singleton<InterstitialPlugin>.Instance.showInterstitialAd();
        Close();
    }

    /// <summary>
    /// A free first showing grants the reward at once. Otherwise an analytics event is logged and
    /// the reward waits for the rewarded video to call OnReward. _isDoubleReward stays false on
    /// this path, so doubleable types get the single amount.
    /// </summary>
    private void OnBtnReward()
    {
        if (_isFree)
        {
            OnRewardUI();
            return;
        }

        var datas = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("盲盒-领取", datas);

        Singleton<ADMgr>.Instance.ShowVideoSimplicity(OnReward);
    }

    private void Mount()
    {
        var player = Singleton<WorldMgr>.Instance.GetPlayer();
        if (player != null)
        {
            player.OnUseMount();
        }
    }

    /// <summary>
    /// Gold creates ten coin objects, each given a tenth of the amount by integer division: 120
    /// gives ten coins of 12, or ten of 24 when doubled. The loop stops at once if the ItemIcon
    /// pool cannot be found. Plant fires an event with the block id, the box id and a 1/0 doubled
    /// flag. Diamond adds diamonds directly. Other types do nothing here.
    /// </summary>
    protected void OnShowAni()
    {
        if (configBlinkBox.blinkboxType == AutoConfig.eBlinkBoxType.Gold)
        {
            var count = 10;
            var num = Mathf.FloorToInt((_isDoubleReward ? _rewardNum * 2 : _rewardNum) / count);
            for (int i = 1; i <= count; i++)
            {
                if (!Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.ItemIcon, out var pool)) { return; }

                Singleton<MoneyMgr>.Instance.CreateAdCoinObj(num);
            }
        }
        else if(configBlinkBox.blinkboxType == AutoConfig.eBlinkBoxType.Plant)
        {
            Singleton<EventSystem>.Instance.Fire(eEventType.PlayPlantCollectAni, _blockId, _blinkboxId, _isDoubleReward ? 1: 0);
        }
        else if (configBlinkBox.blinkboxType == AutoConfig.eBlinkBoxType.Diamond)
        {
            Singleton<MoneyMgr>.Instance.AddDiamond(_isDoubleReward ? _rewardNum * 2 : _rewardNum);
        }
    }

    /// <summary>
    /// Timer callback: reveals BtnCommonReward for doubleable boxes and BtnCommon for all others.
    /// </summary>
    private void ShowCloseBtn(params object[] param)
    {
        if (_canBeDoubled)
        {
            BtnCommonReward.gameObject.SetActive(true);
        }
        else
        {
            BtnCommon.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Called right after the dialog is shown; note that the block id comes before the box id.
    /// </summary>
    public void SetRewardBlinkBoxId(int blockId, int blinkId)
    {
        _blinkboxId = blinkId;
        _blockId = blockId;
        Singleton<AutoConfig>.Instance.o_config_blinkBox_map.TryGetValue(_blinkboxId, out configBlinkBox);
        SetRewardBlinkBox();
    }
    /// <summary>
    /// Callback for the rewarded video. Posting through the captured context runs OnRewardUI on
    /// that context, whatever thread the callback arrives on.
    /// </summary>
    public void OnReward()
    {
        context.Post(t =>
        {
            OnRewardUI();
        }, null);
    }

    /// <summary>
    /// Starts GameNetMgr.SendADReward as a coroutine. It then unlocks and selects a vehicle, skin
    /// or weapon (mounting the player for a vehicle) or triggers the strength tip and event.
    /// Finally it runs OnShowAni for the gold, diamond and plant types and closes the dialog.
    /// </summary>
    private void OnRewardUI()
    {
        StartCoroutine(GameNetMgr.SendADReward(7, "", 1017, 102, 0, 0, ""));
        
        switch(configBlinkBox.blinkboxType)
        {
            case AutoConfig.eBlinkBoxType.Vehicle:
                Singleton<VehicleMgr>.Instance.UnlockVehicle(configBlinkBox.blinkId);
                Singleton<VehicleMgr>.Instance.SelectVehicle(configBlinkBox.blinkId);
                Mount();
                break;
            case AutoConfig.eBlinkBoxType.Skin:
                Singleton<SkinMgr>.Instance.UnlockSkin(configBlinkBox.blinkId);
                Singleton<SkinMgr>.Instance.SelectSkin(configBlinkBox.blinkId);
                break;
            case AutoConfig.eBlinkBoxType.Weapon:
                Singleton<WeaponMgr>.Instance.UnlockWeapon(configBlinkBox.blinkId);
                Singleton<WeaponMgr>.Instance.SelectWeapon(configBlinkBox.blinkId);
                break;
            case AutoConfig.eBlinkBoxType.Strength:
                Singleton<GuideMgr>.Instance.TrackNewerStrengthTip();
                Singleton<EventSystem>.Instance.Fire(eEventType.PlayerBtnEnhanceObtain);
                break;
        }
        OnShowAni();
        Close();
    }

    /// <summary>
    /// Loads the icon for the box type; Strength and Plant icons are forced to 80x80 and 50x50
    /// after SetNativeSize. The count label always shows the undoubled number.
    /// </summary>
    public void SetRewardBlinkBox()
    {
        var icon = GetRewardIcon();
        _rewardNum = GetRewardNum();
        switch (configBlinkBox.blinkboxType)
        {
            case AutoConfig.eBlinkBoxType.Gold:
                _canBeDoubled = true;
                var goldSprite = AssetBundleMgr.LoadResUI<Sprite>(eUIType.GoldShopView, icon);
                if (goldSprite != null)
                {
                    ImgItem.sprite = goldSprite;
                    ImgItem.SetNativeSize();
                }
                break;
            case AutoConfig.eBlinkBoxType.Diamond:
                _canBeDoubled = true;
                var diamondSprite = AssetBundleMgr.LoadResUI<Sprite>(eUIType.DiamondShopView, icon);
                if (diamondSprite != null)
                {
                    ImgItem.sprite = diamondSprite;
                    ImgItem.SetNativeSize();
                }
                break;
            case AutoConfig.eBlinkBoxType.Vehicle:
                _canBeDoubled = false;
                var vehicleSprite = AssetBundleMgr.LoadResUI<Sprite>(eUIType.VehicleShopView, icon);
                if (vehicleSprite != null)
                {
                    ImgItem.sprite = vehicleSprite;
                    ImgItem.SetNativeSize();
                }
                break;
            case AutoConfig.eBlinkBoxType.Skin:
                _canBeDoubled = false;
                var skinSprite = AssetBundleMgr.LoadResUI<Sprite>(eUIType.SkinShopView, icon);
                if (skinSprite != null)
                {
                    ImgItem.sprite = skinSprite;
                    ImgItem.SetNativeSize();
                }
                break;
            case AutoConfig.eBlinkBoxType.Weapon:
                _canBeDoubled = false;
                var weaponSprite = AssetBundleMgr.LoadResUI<Sprite>(eUIType.WeaponShopView, icon);
                if (weaponSprite != null)
                {
                    ImgItem.sprite = weaponSprite;
                    ImgItem.SetNativeSize();
                }
                break;
            case AutoConfig.eBlinkBoxType.Strength:
                _canBeDoubled = false;
                var hearSprite = AssetBundleMgr.LoadResUI<Sprite>(eUIType.MainView, "icon_head");
                if (hearSprite != null)
                {
                    ImgItem.sprite = hearSprite;
                    ImgItem.SetNativeSize();
                    ImgItem.GetComponent<RectTransform>().sizeDelta = new Vector2(80.0f, 80.0f);
                }
                break;
            case AutoConfig.eBlinkBoxType.Plant:
                _canBeDoubled = true;
                var plantSprite = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.PlantIcon, icon);
                if (plantSprite != null)
                {
                    ImgItem.sprite = plantSprite;
                    ImgItem.SetNativeSize();
                    ImgItem.GetComponent<RectTransform>().sizeDelta = new Vector2(50.0f, 50.0f);
                }
                break;
        }
        TextNum.text = string.Format("X{0}",_rewardNum);


        // A box with state 0 is free on its first showing only. The PlayerPrefs key named by the
        // box id marks it as seen, and the ad guide image appears that one time.
        if (configBlinkBox.state == 0)
        {
            if (!PlayerPrefs.HasKey(_blinkboxId.ToString()))
            {
                ImageAdGuide.gameObject.SetActive(true);
                PlayerPrefs.SetInt(_blinkboxId.ToString(), 1);
                _isFree = true;
            }
        }
        // Gold, diamond and plant boxes get the double button; the other types, and a free box,
        // get the single claim button.
        if (_canBeDoubled)
        {
            BtnMultiReward.gameObject.SetActive(true);
        }
        if (!_canBeDoubled || _isFree)
        {
            BtnRward.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Looks up the icon name in the shop or plant table matching the type, keyed by blinkId;
    /// plants use the fruit field converted to text. Types without a table, such as Gold and
    /// Diamond, return an empty name.
    /// </summary>
    public string GetRewardIcon()
    {
        var config = Singleton<AutoConfig>.Instance;
        if (configBlinkBox.blinkboxType == AutoConfig.eBlinkBoxType.Vehicle)
        {
            config.o_config_vehicleShop_map.TryGetValue(configBlinkBox.blinkId, out var cfg);
            return cfg.icon;
        }
        if (configBlinkBox.blinkboxType == AutoConfig.eBlinkBoxType.Skin)
        {
            config.o_config_skinShop_map.TryGetValue(configBlinkBox.blinkId, out var cfg);
            return cfg.icon;
        }
        if (configBlinkBox.blinkboxType == AutoConfig.eBlinkBoxType.Weapon)
        {
            config.o_config_weaponShop_map.TryGetValue(configBlinkBox.blinkId, out var cfg);
            return cfg.icon;
        }
        if (configBlinkBox.blinkboxType == AutoConfig.eBlinkBoxType.Strength)
        {
            return ""; //不需要设置
        }
        if (configBlinkBox.blinkboxType == AutoConfig.eBlinkBoxType.Plant)
        {
            config.o_config_plant_map.TryGetValue(configBlinkBox.blinkId, out var cfg);
            return cfg.fruit.ToString();
        }
        return "";
    }

    /// <summary>
    /// Returns the base count from config; doubling is applied only inside OnShowAni.
    /// </summary>
    public int GetRewardNum()
    {
        return configBlinkBox.num;
    }
}
