/*
 * Offers a one-key assistant action in exchange for a rewarded video. A one-shot timer reveals the
 * common button after a delay of 4 through GetTimerDelay. That button shows an interstitial ad and
 * closes the dialog. The sell button plays a video; its reward runs the action chosen by Id,
 * reports it to the server, then closes. The timer is killed before each launch and again on
 * destroy.
 */
using System.Collections.Generic;
using Farm.NetRequest;
using UnityEngine;
using UnityEngine.UI;

public class OneClickSellDialog : DialogBase
{
    [SerializeField] Button BtnCommon;
    [SerializeField] Button BtnSell;
    /// <summary>
    /// Id must be set before the reward arrives; any value other than 3001 to 3004 just closes the
    /// dialog.
    /// </summary>
    public int Id;

    protected override void InitUI()
    {
        Singleton<TimerManager>.Instance.Kill(eTimerName.CloseBtnShow, this);
        Singleton<TimerManager>.Instance.Launch(eTimerName.CloseBtnShow, TimeUtils.GetTimerDelay(4), 1, 1, this,
            ShowCloseBtn);
    }

    protected override void InitEvent()
    {
        BtnCommon.onClick.AddListener(OnBtnCommon);
        BtnSell.onClick.AddListener(OnBtnSell);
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

    void OnBtnSell()
    {
        var eventDict = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("商人-一键售卖-广告点击", eventDict);
        Singleton<ADMgr>.Instance.ShowVideoSimplicity(OnReward);
    }

    void OnReward()
    {
        // Each Id pairs one assistant action with its own reward code in the report.
        if (Id == 3001)
        {
            Singleton<AssistantMgr>.Instance.OneKeyHarvestPlant();
            StartCoroutine(GameNetMgr.SendADReward(7, "", 1014, 102, 1));
        }
        else if (Id == 3002)
        {
            Singleton<AssistantMgr>.Instance.OnekeyHarvestTree();
            StartCoroutine(GameNetMgr.SendADReward(7, "", 1013, 102, 1));
        }
        else if (Id == 3003)
        {
            Singleton<AssistantMgr>.Instance.OneKeySell();
            StartCoroutine(GameNetMgr.SendADReward(7, "", 1011, 102, 1));
        }
        else if (Id == 3004)
        {
            Singleton<AssistantMgr>.Instance.OneKeyCollectWarehouse();
            StartCoroutine(GameNetMgr.SendADReward(7, "", 1012, 102, 1));
        }


        Close();
    }

    private void ShowCloseBtn(params object[] param)
    {
        BtnCommon.gameObject.SetActive(true);
    }
}
