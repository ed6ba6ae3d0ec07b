/*
 * Offers a higher sell price in exchange for a rewarded video. InitUI resets the multiplier, shows
 * it, and starts a one-shot timer that reveals the common button. That button shows an
 * interstitial and closes the dialog. On reward, the multiplier is applied, a CloseView event
 * closes the dialog on the next frame, and the reward is reported.
 */
using System.Collections.Generic;
using Farm.NetRequest;
using MEvent;
using UnityEngine.UI;
using UnityEngine;

public class SellDialog : DialogBase
{
    [SerializeField] Text TextInfo;
    [SerializeField] Button BtnCommon;
    [SerializeField] Button BtnMulti;
    [SerializeField] Text TextMulti;

    protected override void InitUI()
    {
        // Reset runs before the read, so the text shows the newly reset multiplier each time the
        // dialog opens.
        Singleton<MoneyMgr>.Instance.ResetSellMultiNum();
        var num = Singleton<MoneyMgr>.Instance.GetSellMultiNum();
        TextInfo.text = $"哇哦,你来的真巧,我们正好大量需要这几种产品,您可以选择以{num}倍的价格出售给我们哦.";
        TextMulti.text = $"X{num}";
        Singleton<TimerManager>.Instance.Kill(eTimerName.CloseBtnShow, this);
        Singleton<TimerManager>.Instance.Launch(eTimerName.CloseBtnShow, TimeUtils.GetTimerDelay(4), 1, 1, this,
            ShowCloseBtn);
    }

    protected override void InitEvent()
    {
        BtnCommon.onClick.AddListener(OnBtnCommon);
        BtnMulti.onClick.AddListener(OnBtnMulti);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Singleton<TimerManager>.Instance.Kill(eTimerName.CloseBtnShow, this);
    }

    void OnBtnCommon()
    {
        InterstitialPlugin.Instance.showInterstitialAd();
        Close();
    }

    void OnBtnMulti()
    {
        var eventDict = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("商人-多倍出售-广告点击", eventDict);
        Singleton<ADMgr>.Instance.ShowVideoSimplicity(OnReward);
    }

    void OnReward()
    {
        Singleton<MoneyMgr>.Instance.SetSellMulti();
        // The dialog is closed through the event system on the next frame, not by calling Close
        // directly.
        Singleton<EventSystem>.Instance.FireNextFrame(eEventType.CloseView, new object[] {eUIType.SellDialog});
        StartCoroutine(GameNetMgr.SendADReward(7, "", 1010, 102, 1));

        var eventDict = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("商人-多倍出售-广告完成", eventDict);
    }

    private void ShowCloseBtn(params object[] param)
    {
        BtnCommon.gameObject.SetActive(true);
    }
}
