/*
 * Trades a rewarded video for diamonds. The buy button logs a click and plays the video. When it
 * ends, the player gets 10 diamonds, a reward popup fires on the next frame, and the reward is
 * reported. If the main view exists, its piggy-bank cooldown starts, and then the dialog closes.
 */
using System.Collections.Generic;
using Farm.NetRequest;
using MEvent;
using UnityEngine;
using UnityEngine.UI;

public class PiggyBankDialog : DialogBase
{
    [SerializeField] private Text textDiamond;
    [SerializeField] private Button btnBuy;

    protected override void InitUI()
    {
    }

    protected override void InitEvent()
    {
        btnBuy.onClick.AddListener(OnBtnBuy);
    }

    private void OnBtnBuy()
    {
        var eventDict = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("金猪存钱罐-广告点击", eventDict);
        Singleton<ADMgr>.Instance.ShowVideoSimplicity(OnPlayVideoEnd);
    }

    public void OnPlayVideoEnd()
    {
        var diamond = 10;
        Singleton<MoneyMgr>.Instance.AddDiamond(diamond);
        Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowRewardDialog,
            eCommonRewardType.Diamond, "diamond0", diamond);

        StartCoroutine(GameNetMgr.SendADReward(7, "", 1004, 102, diamond, 2));

        if (Singleton<UIManager>.Instance.GetSingletonUi<MainView>(eUIType.MainView, out var mainView))
            mainView.OnPiggyBankCD();

        var eventDict = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("金猪存钱罐-广告完成", eventDict);

        Close();
    }
}
