/*
 * Draws one day slot of the sign-in dialog. SetConfig stores that day's reward entry and redraws
 * the slot, marking claimed days and choosing the text from the entry's state in DailySignMgr.
 */
using System.Collections.Generic;
using Farm.NetRequest;
using UnityEngine;
using UnityEngine.UI;
using static AutoConfig;

public class DailySignItemRender : MonoBehaviour
{
    public Image imgReward;
    public Text textNum;
    public Text textName;
    public Image rewarded;

    /// <summary>
    /// Holds the manager's own dictionary entry, as returned by getDaliySigns, not a copy, so sign
    /// flags set by DailySignMgr appear on the next redraw.
    /// </summary>
    private AutoConfig.o_config_dailyReward _configDailyReward;

    private void Start()
    {
    }

    /// <summary>
    /// 设置配置
    /// </summary>
    /// <param name="config"></param>
    public void SetConfig(AutoConfig.o_config_dailyReward config)
    {
        _configDailyReward = config;
        UpdateItemRender();
    }

    private void UpdateItemRender()
    {
        // Signed days show the rewarded mark and hide the amount text.
        var hasReward = Singleton<DailySignMgr>.Instance.HasReward(_configDailyReward);
        rewarded.gameObject.SetActive(hasReward);
        if (hasReward)
        {
            textNum.gameObject.SetActive(false);
        }
        else
        {
            // Tomorrow's non-prop slot previews 1.5 times today's amount: if today pays 4000, it
            // shows 6000 after MathUtils.GetShowNum formatting.
            if (Singleton<DailySignMgr>.Instance.IsNextDay(_configDailyReward))
            {
                if (_configDailyReward.dailyRewardType == eDailyRewardType.Prop)
                {
                    textNum.text = _configDailyReward.name;
                }
                else
                {
                    var goldNum = Singleton<DailySignMgr>.Instance.GetCurrentDayReward().num * 1.5f;
                    textNum.text = "最低X" + MathUtils.GetShowNum(goldNum);
                }
            }
            else
            {
                if (Singleton<DailySignMgr>.Instance.isCurrentDay(_configDailyReward))
                {
                    // Today's num stored in InitData, the amount the claim pays.
                    var num = Singleton<DailySignMgr>.Instance.GetCurrentDayReward().num;
                    textNum.text = _configDailyReward.name + "X" + MathUtils.GetShowNum(num);
                }
                else
                {
                    // Days further ahead hide their amount: props show only their name, and other
                    // types show the name with "???".
                    if (_configDailyReward.dailyRewardType == eDailyRewardType.Prop)
                    {
                        textNum.text = _configDailyReward.name;
                    }
                    else
                    {
                        textNum.text = _configDailyReward.name + "X" + "???";
                    }
                }
            }
        }
    }


    /// <summary>
    /// Calls GetReward, then sends the ad reward report and an analytics event.
    /// </summary>
    private void OnReward()
    {
        GetReward();
        StartCoroutine(GameNetMgr.SendADReward(7, "",
            1007, 102, 1, 0, ""));
        var map = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("商城-武器-广告点击", map);
    }

    private void GetReward()
    {
    }
}
