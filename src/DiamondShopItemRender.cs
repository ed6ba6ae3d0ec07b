/*
 * Drives one diamond shop entry. SetConfig shows the icon, the diamond amount and the ad progress
 * and wires the buy button, while a light image spins for the item's lifetime. Only ad-priced
 * entries act on buy. Each finished video counts toward the price, and when the count reaches it
 * the diamonds are granted and the count resets; progress is saved to PlayerPrefs after every
 * video.
 */
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using static AutoConfig;

public class DiamondShopItemRender : MonoBehaviour
{
    public Image imgLight;
    public Image imgDiamond;
    public Button btnBuy;
    public Text textDiamond;
    public Text textPrice;

    private Tweener _tweenLight;
    private AutoConfig.o_config_diamondShop _configDiamond;

    void Start()
    {
        // Makes one full turn every 20 seconds at constant speed and loops forever (-1); OnDestroy
        // kills the tween.
        _tweenLight = imgLight.transform.DOLocalRotate(new Vector3(0, 0, 360), 20, RotateMode.FastBeyond360);
        _tweenLight.SetEase(Ease.Linear);
        _tweenLight.SetLoops(-1);
    }

    private void OnDestroy()
    {
        _tweenLight.Kill();
    }

    public void SetConfig(AutoConfig.o_config_diamondShop config)
    {
        if (config == null) return;
        _configDiamond = config;
        var icon = AssetBundleMgr.LoadResUI<Sprite>(eUIType.DiamondShopView, config.icon);
        if (icon != null)
        {
            imgDiamond.sprite = icon;
            imgDiamond.SetNativeSize();
        }

        textDiamond.text = config.diamond.ToString();
        UpdatePriceInfo();
        // Clearing the listeners first leaves a single buy handler when SetConfig is called again
        // on the same item.
        btnBuy.onClick.RemoveAllListeners();
        btnBuy.onClick.AddListener(OnBtnBuy);
    }


    private void OnBtnBuy()
    {
        if (_configDiamond == null)
            return;
        switch (_configDiamond.coinType)
        {
            case AutoConfig.eCoinType.Gold:
                break;
            case AutoConfig.eCoinType.Diamond:
                break;
            case AutoConfig.eCoinType.AD:
                var data = new System.Collections.Generic.Dictionary<string, object>();
                TalkingDataSDK.OnEvent("商城-钻石获取-广告点击",0, data);
                Singleton<ADMgr>.Instance.ShowVideoSimplicity(OnReward);
                break;
        }
    }

    private void UpdatePriceInfo()
    {
        if (_configDiamond != null && _configDiamond.coinType == eCoinType.AD)
        {
            // Shows ads watched over ads needed, for example "2/3".
            textPrice.text = string.Format("{0}/{1}", _configDiamond.adRemainingCount, _configDiamond.price);
        }
    }

    private void OnReward()
    {
        if (_configDiamond == null)
            return;
        // With price 3 and count 1, the count becomes 2 and is saved. The next video makes it 3,
        // which is not below 3, so the count resets to 0 and the diamonds are granted.
        _configDiamond.adRemainingCount++;
        if (_configDiamond.adRemainingCount < _configDiamond.price)
        {
            SaveAdRemaining(_configDiamond.id, _configDiamond);
            UpdatePriceInfo();
        }
        else
        {
            _configDiamond.adRemainingCount = 0;
            SaveAdRemaining(_configDiamond.id, _configDiamond);
            Singleton<MoneyMgr>.Instance.AddDiamond(_configDiamond.diamond);
            Singleton<MEvent.EventSystem>.Instance.FireNextFrame(eEventType.ShowRewardDialog,
                eCommonRewardType.Diamond, _configDiamond.icon, _configDiamond.diamond);
        }

        // The report is sent for every finished video, including ones that do not yet grant
        // diamonds.
        StartCoroutine(Farm.NetRequest.GameNetMgr.SendADReward(7, "",
            1006, 102, _configDiamond.diamond, 2, ""));
        var map = new System.Collections.Generic.Dictionary<string, object>();
        TalkingDataSDK.OnEvent("商城-钻石获取-广告完成", map);
    }

    private void OnApplicationPause(bool focus)
    {
        // Unity passes false here when the app resumes, so the label is redrawn on return.
        if (!focus)
        {
            UpdatePriceInfo();
        }
    }

    public void SaveAdRemaining(int id, AutoConfig.o_config_diamondShop diamond)
    {
        var json = JsonConvert.SerializeObject(diamond);
        // Saves the whole config as JSON under "diamond-" plus the id, giving one key per entry.
        PlayerPrefs.SetString("diamond-" + id.ToString(), json);
        PlayerPrefs.Save();
    }
}
