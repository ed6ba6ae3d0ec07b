/*
 * Runs the seven-day sign-in dialog. InitUI fills the seven day slots from DailySignMgr and picks
 * which claim buttons appear, and InitEvent starts a 3-second timer that may then reveal the plain
 * claim button. Days 3 and 7 claim only through a video ad that grants a skin or a vehicle
 * (OnRewardProp); other days either watch an ad for double gold or diamonds or claim the normal
 * amount (OnReward). Every claim calls DailySignMgr.SignDay, fires the reward dialog event for the
 * next frame and closes this dialog.
 */
using System.Collections.Generic;
using Farm.NetRequest;
using MEvent;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static AutoConfig;


/// <summary>
/// 每日签到弹窗
/// </summary>
public class DailySignDialog : DialogBase
{
    [SerializeField] DailySignItemRender Day1;
    [SerializeField] DailySignItemRender Day2;
    [SerializeField] DailySignItemRender Day3;
    [SerializeField] DailySignItemRender Day4;
    [SerializeField] DailySignItemRender Day5;
    [SerializeField] DailySignItemRender Day6;
    [SerializeField] DailySignItemRender Day7;

    [SerializeField] Button BtnDoubleReward;
    [SerializeField] Button BtnNormalReward;
    [SerializeField] Button QuickReward;
    [SerializeField] Button HasReward;

    /// <summary>
    /// Set by the button handlers before OnReward runs; when true, OnReward doubles the amount, so
    /// a stored num of 4000 pays 8000.
    /// </summary>
    private bool isDouble = false;


    protected override void InitUI()
    {
        InitDailyReward();
        // Hidden at first and revealed by ShowNormalBtn, so for the first 3 seconds only the
        // ad-backed button is offered.
        BtnNormalReward.gameObject.SetActive(false);
        // Days 3 and 7 swap the double button for the quick ad button, and only the buttons chosen
        // here get listeners.
        if (Singleton<DailySignMgr>.Instance.GetCurrentDay() == 3 || Singleton<DailySignMgr>.Instance.GetCurrentDay() == 7)
        {
            BtnDoubleReward.gameObject.SetActive(false);
            QuickReward.gameObject.SetActive(true);
            QuickReward.onClick.AddListener(OnBtnQuickReward);
        }
        else
        {
            BtnDoubleReward.gameObject.SetActive(true);
            QuickReward.gameObject.SetActive(false);
            BtnDoubleReward.onClick.AddListener(OnBtnDoubleReward);
            BtnNormalReward.onClick.AddListener(OnBtnNormalReward);
        }


        // If today is already signed, every claim button is hidden and a disabled marker is shown
        // instead, which overrides the choice made above.
        if (Singleton<DailySignMgr>.Instance.HasSigned())
        {
            HasReward.gameObject.SetActive(true);
            HasReward.interactable = false;
            BtnDoubleReward.gameObject.SetActive(false);
            QuickReward.gameObject.SetActive(false);
        }
    }

    protected override void InitEvent()
    {
        // Killing first leaves a single DailySignCD timer per dialog if InitEvent runs more than
        // once.
        Singleton<TimerManager>.Instance.Kill(eTimerName.DailySignCD, this);
        Singleton<TimerManager>.Instance.Launch(eTimerName.DailySignCD, TimeUtils.GetTimerDelay(3f),
            1,
            1, this, ShowNormalBtn);
    }

    /// <summary>
    /// Timer callback. It checks the day and the signed state again when it fires, because a claim
    /// may have happened during the 3 seconds.
    /// </summary>
    private void ShowNormalBtn(object[] param)
    {
        if (Singleton<DailySignMgr>.Instance.GetCurrentDay() == 3 ||
            Singleton<DailySignMgr>.Instance.GetCurrentDay() == 7)
        {
            BtnNormalReward.gameObject.SetActive(false);
            return;
        }

        BtnNormalReward.gameObject.SetActive(!Singleton<DailySignMgr>.Instance.HasSigned());
    }

    private void OnBtnQuickReward()
    {
        var data = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("每日签到-广告点击", data);
        // isDouble is not set on this path, so OnRewardProp sees whatever value it already holds:
        // false unless a double claim ran first.
        Singleton<ADMgr>.Instance.ShowVideoSimplicity(OnRewardProp);
    }

    private void OnBtnDoubleReward()
    {
        if (Singleton<DailySignMgr>.Instance.HasSigned())
        {
            CommonAlertDialog.show("提示", "今天已经签到过了,记得明天再来哦！", null);
        }
        else
        {
            isDouble = true;
            var data = new Dictionary<string, object>();
            TalkingDataSDK.OnEvent("每日签到-广告点击", data);
            // OnReward is passed as the ad callback, so the day is signed inside that callback
            // rather than here.
            Singleton<ADMgr>.Instance.ShowVideoSimplicity(OnReward);
        }
    }

    private void OnBtnNormalReward()
    {
        if (Singleton<DailySignMgr>.Instance.HasSigned())
        {
            CommonAlertDialog.show("提示", "今天已经签到过了,记得明天再来哦！", null);
        }
        else
        {
            isDouble = false;
            OnReward();
        }
    }

    private void OnReward()
    {
        // SignDay marks today signed, saves the state and returns today's entry, whose num was set
        // by DailySignMgr.InitData.
        var dailyReward = Singleton<DailySignMgr>.Instance.SignDay();
        if (dailyReward.dailyRewardType == AutoConfig.eDailyRewardType.Gold)
        {
            var num = isDouble ? dailyReward.num * 2 : dailyReward.num;
            Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowRewardDialog,
                eCommonRewardType.Gold, "gold0", num, RewardShowIntersAd.ShowIntersAd);
        }
        else if (dailyReward.dailyRewardType == AutoConfig.eDailyRewardType.Diamond)
        {
            var num = isDouble ? dailyReward.num * 2 : dailyReward.num;
            Singleton<MoneyMgr>.Instance.AddDiamond(num);
            Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowRewardDialog,
                eCommonRewardType.Diamond, "diamond0", num, RewardShowIntersAd.ShowIntersAd);
        }

        // The ad reward report and the completion event are sent only for the doubled, ad-backed
        // claim.
        if (isDouble)
        {
            StartCoroutine(GameNetMgr.SendADReward(7, "",
                1015, 102, 1, 0, ""));
            var map = new Dictionary<string, object>();
            TalkingDataSDK.OnEvent("每日签到-广告完成", map);
        }

        Close(null);
    }

    /// <summary>
    /// 奖励道具
    /// </summary>
    private void OnRewardProp()
    {
        var dailyReward = Singleton<DailySignMgr>.Instance.SignDay();
        // Prop days give a random skin and BlindBox days a random vehicle. When the manager
        // returns null, the dialog falls back to num gold instead.
        if (dailyReward.dailyRewardType == AutoConfig.eDailyRewardType.Prop)
        {
            var skin = Singleton<SkinMgr>.Instance.RandomSkin();
            if (skin != null)
            {
                Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowRewardDialog,
                    eCommonRewardType.Skin, skin.icon, 1);
            }
            else
            {
                var num = isDouble ? dailyReward.num * 2 : dailyReward.num;
                Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowRewardDialog,
                    eCommonRewardType.Gold, "gold0", num);
            }
        }
        else if (dailyReward.dailyRewardType == AutoConfig.eDailyRewardType.BlindBox)
        {
            var vehicle = Singleton<VehicleMgr>.Instance.RandomVehicle();
            if (vehicle != null)
            {
                Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowRewardDialog,
                    eCommonRewardType.Vehicle, vehicle.icon, 1, RewardShowIntersAd.ShowIntersAd);
            }
            else
            {
                var num = isDouble ? dailyReward.num * 2 : dailyReward.num;
                Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowRewardDialog,
                    eCommonRewardType.Gold, "gold0", num);
            }
        }

        // Unlike OnReward, this path always reports the ad reward, because it is reached only
        // through the quick-reward ad.
        StartCoroutine(GameNetMgr.SendADReward(7, "",
            1015, 102, 1, 0, ""));
        var map = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("每日签到-广告完成", map);
        Close(null);
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops the pending DailySignCD timer so that ShowNormalBtn cannot run on a destroyed
        // dialog.
        Singleton<TimerManager>.Instance.Kill(eTimerName.DailySignCD, this);
    }

    /// <summary>
    /// Routes each entry to a slot by its day field rather than by its dictionary key; entries
    /// whose day lies outside 1 to 7 are skipped.
    /// </summary>
    private void InitDailyReward()
    {
        foreach (var item in Singleton<DailySignMgr>.Instance.getDaliySigns())
        {
            var dailyReward = item.Value;
            if (dailyReward.day == 1)
            {
                Day1.SetConfig(dailyReward);
            }
            else if (dailyReward.day == 2)
            {
                Day2.SetConfig(dailyReward);
            }
            else if (dailyReward.day == 3)
            {
                Day3.SetConfig(dailyReward);
            }
            else if (dailyReward.day == 4)
            {
                Day4.SetConfig(dailyReward);
            }
            else if (dailyReward.day == 5)
            {
                Day5.SetConfig(dailyReward);
            }
            else if (dailyReward.day == 6)
            {
                Day6.SetConfig(dailyReward);
            }
            else if (dailyReward.day == 7)
            {
                Day7.SetConfig(dailyReward);
            }
        }
    }
}
