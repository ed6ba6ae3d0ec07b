/*
 * Offers gold for watching an ad. The amount and any running cooldown are read from MainView on
 * open, and during cooldown the button is disabled while a timer shows the time left. A finished
 * ad fires the reward event, starts MainView's cooldown, sends the reward request, logs analytics
 * and closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 魔法的礼物
/// </summary>
public class MagicGiftDialog : DialogBase
{
    [SerializeField] private Button BtnAD;
    [SerializeField] private Text TextNum;
    [SerializeField] private Text TextGiftCD;

    private int _goldNum;
    private bool _magicGiftCdFlag;
    private int _magicGiftCd;

    protected override void InitUI()
    {
        MainView mainView;
        if (UIManager.Instance.GetSingletonUi<MainView>(eUIType.MainView, out mainView))
        {
            _goldNum = mainView.GetMagicGiftGold();
            _magicGiftCdFlag = mainView.IsMagicGiftCd();
            if (_magicGiftCdFlag)
            {
                _magicGiftCd = mainView.GetMagicGiftCD();
                // _magicGiftCd is the timer's length and drops by this same interval each tick, so
                // both count in one unit.
                int interval = TimeUtils.GetTimerDelay(1f);
                BtnAD.enabled = false;
                // The old timer is killed first so reopening does not run a second one under the
                // same name and owner.
                TimerManager.Instance.Kill(eTimerName.MagicGiftDialogCD, this);
                TimerManager.Instance.Launch(eTimerName.MagicGiftDialogCD, GlobalDefine.Nodelay, _magicGiftCd, interval, this,
                    (_) =>
                    {
                        TextGiftCD.text = TimeUtils.GetTimeFormat(_magicGiftCd, "{0}:{1}");
                        _magicGiftCd -= interval;
                        // The text is set before subtracting. For example, with 2500 left and an
                        // interval of 1000, the ticks show 2500, 1500 and 500, then the value
                        // reaches -500 and the button is enabled again.
                        if (_magicGiftCd < 0)
                        {
                            _magicGiftCdFlag = false;
                            TextGiftCD.text = "领取奖励";
                            BtnAD.enabled = true;
                            TimerManager.Instance.Kill(eTimerName.MagicGiftDialogCD, this);
                        }
                    });
            }
        }

        TextNum.text = string.Format("X{0}", MathUtils.GetShowNum(_goldNum));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Killing the timer stops its callback from writing to this dialog's texts after it is
        // destroyed.
        TimerManager.Instance.Kill(eTimerName.MagicGiftDialogCD, this);
    }

    protected override void InitEvent()
    {
        BtnAD.onClick.AddListener(OnBtnAD);
    }

    private void OnBtnAD()
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("魔法的礼物-广告点击", eventData);
        ADMgr.Instance.ShowVideoSimplicity(OnReward);
    }

    private void OnReward()
    {
        MEvent.EventSystem.Instance.FireNextFrame(eEventType.ShowRewardDialog, eCommonRewardType.Gold, "gold0", _goldNum);
        MainView mainView;
        if (UIManager.Instance.GetSingletonUi<MainView>(eUIType.MainView, out mainView))
            mainView.OnMagicGiftCD();
        StartCoroutine(Farm.NetRequest.GameNetMgr.SendADReward(7, "", 1003, 102, _goldNum, 1, ""));
        
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("魔法的礼物-广告完成", eventData);
        
        Close();
    }
}
