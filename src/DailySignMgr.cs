/*
 * Keeps the seven-day sign-in state: a dictionary of reward entries keyed by day and stored as
 * JSON in PlayerPrefs, plus the time and day of the last sign. InitData must run before the other
 * queries, since it loads or rebuilds the list, builds the sorted day list and sets today's gold
 * amount. SignDay marks the current day, fires the DailySign event and saves both records. The
 * current day is the stored day when a sign happened today, otherwise the first unsigned day in
 * ascending order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MEvent;
using Newtonsoft.Json;
using UnityEngine;
using static AutoConfig;

public class DailySignMgr : Singleton<DailySignMgr>
{
    private Dictionary<int, AutoConfig.o_config_dailyReward> _RewardList;
    private List<int> _SortDays;

    public static readonly string DAILY_SIGN = "DAILYSIGN";
    public static readonly string CURRENT_DAY_SIGN = "CURRENTDAYSIGN";
    public static readonly string CURRENT_DAY = "CURRENTDAY";

    public void InitData()
    {
        LoadData();
        // IfReGenerate returns true for an empty list as well as for a fully signed one, so both a
        // first run and the end of a cycle rebuild the list from config.
        if (IfReGenerate(_RewardList))
        {
            _RewardList = Regenerate();
            SaveData();
        }

        _SortDays = GetSortDailys();
        // The amount is rerolled on every InitData call and reaches storage only when a later
        // SaveData runs, such as the one in Sign.
        GetCurrentDayReward().num = (int) GetRewardGoldNum();
    }

    private void LoadData()
    {
        if (PlayerPrefs.HasKey(DAILY_SIGN))
        {
            var json = PlayerPrefs.GetString(DAILY_SIGN);
            Debug.LogFormat("[DailySignMgr:LoadData] Load JSON {0}", json);
            _RewardList = JsonConvert.DeserializeObject<Dictionary<int, AutoConfig.o_config_dailyReward>>(json);
        }
        else
        {
            _RewardList = new Dictionary<int, AutoConfig.o_config_dailyReward>();
        }
    }

    public void SaveData()
    {
        var json = JsonConvert.SerializeObject(_RewardList);
        PlayerPrefs.SetString(DAILY_SIGN, json);
        PlayerPrefs.Save();
        Debug.LogFormat("[DailySignMgr:SaveData] {0}", json);
    }

    public bool HasSigned()
    {
        // RecordSign writes both keys together, so if either is missing, no sign has been
        // recorded.
        if (!PlayerPrefs.HasKey(CURRENT_DAY_SIGN) || !PlayerPrefs.HasKey(CURRENT_DAY))
        {
            return false;
        }

        return Convert.ToDateTime(PlayerPrefs.GetString(CURRENT_DAY_SIGN)).IsToday();
    }


    private void RecordSign(int day)
    {
        DateTime now = DateTime.Now;
        PlayerPrefs.SetString(CURRENT_DAY_SIGN, now.ToString());
        PlayerPrefs.SetInt(CURRENT_DAY, day);
        PlayerPrefs.Save();
    }

    public Dictionary<int, AutoConfig.o_config_dailyReward> getDaliySigns()
    {
        return _RewardList;
    }

    private List<int> GetSortDailys()
    {
        var days = new List<int>();
        foreach (var day in _RewardList.Keys)
        {
            days.Add(day);
        }

        days.Sort();
        return days;
    }

    public bool IfReGenerate(Dictionary<int, AutoConfig.o_config_dailyReward> rewards)
    {
        foreach (var kv in rewards)
        {
            if (!kv.Value.sign)
                return false;
        }

        return true;
    }

    public Dictionary<int, AutoConfig.o_config_dailyReward> Regenerate()
    {
        var temp = new Dictionary<int, AutoConfig.o_config_dailyReward>();
        foreach (var c in Singleton<AutoConfig>.Instance.o_config_dailyReward_map)
        {
            var config = new AutoConfig.o_config_dailyReward();
            config.id = c.Value.id;
            config.dailyRewardType = c.Value.dailyRewardType;
            config.day = c.Value.day;
            config.name = c.Value.name;
            // Amounts start at 0 and sign flags at false; InitData then sets today's num.
            config.num = 0;
            config.sign = false;
            temp.Add(config.day, config);
        }

        return temp;
    }

    public bool IsNextDay(AutoConfig.o_config_dailyReward dailyReward)
    {
        if (dailyReward.day == 1)
        {
            return false;
        }

        // The key day - 1 is looked up directly, so the list must contain the day before this one.
        var previousDayReward = _RewardList[dailyReward.day - 1];
        if (previousDayReward == null)
        {
            return true;
        }

        //不是7且未被签且昨天被签，且不是今天
        return dailyReward.day != 7 && dailyReward.sign == false && previousDayReward.sign == true && !isCurrentDay(dailyReward);
    }

    public bool isCurrentDay(AutoConfig.o_config_dailyReward dailyReward)
    {
        var currentDayReward = GetCurrentDayReward();
        return currentDayReward != null && currentDayReward.day == dailyReward.day;
    }

    public int GetCurrentDay()
    {
        if (HasSigned())
        {
            var day = PlayerPrefs.GetInt(CURRENT_DAY);
            // Reads the entry's day through the stored key, and the two match because entries are
            // keyed by their day.
            return _RewardList[day].day;
        }
        else
        {
            foreach (var day in _SortDays)
            {
                if (!_RewardList[day].sign)
                {
                    return day;
                }
            }
        }

        // Reached only when every day is signed; GetCurrentDayReward returns null in that same
        // case.
        return 1;
    }

    public AutoConfig.o_config_dailyReward GetCurrentDayReward()
    {
        if (HasSigned())
        {
            var day = PlayerPrefs.GetInt(CURRENT_DAY);
            return _RewardList[day];
        }
        else
        {
            foreach (var day in _SortDays)
            {
                var rewardDay = _RewardList[day];
                if (!rewardDay.sign)
                {
                    return rewardDay;
                }
            }
        }

        return null;
    }

    public bool HasReward(AutoConfig.o_config_dailyReward dailyReward)
    {
        return dailyReward != null && dailyReward.sign;
    }

    public AutoConfig.o_config_dailyReward SignDay()
    {
        var currentDayReward = GetCurrentDayReward();
        return Sign(currentDayReward);
    }

    private AutoConfig.o_config_dailyReward Sign(AutoConfig.o_config_dailyReward dailyReward)
    {
        // Returns null and changes nothing when the entry is already signed.
        if (HasReward(dailyReward))
        {
            return null;
        }

        // Sets the flag on both the dictionary entry and the argument; when called from SignDay
        // these are the same object.
        _RewardList[dailyReward.day].sign = true;
        dailyReward.sign = true;
        Singleton<EventSystem>.Instance.Fire(eEventType.DailySign, dailyReward.day);
        // Saves the list before recording the date, so HasSigned turns true only after the sign
        // flags are stored.
        SaveData();
        RecordSign(dailyReward.day);
        return dailyReward;
    }

    /// <summary>
    /// Takes gold[0] from WorldMgr.GetUnBlockPirce, scales it by a random factor from 0.7 to 0.9
    /// and raises the result to at least 1000. For example, 5000 at 0.8 gives 4000, while 1000 at
    /// 0.8 gives 800, which is raised to 1000. An empty result gives 1000.
    /// </summary>
    public static float GetRewardGoldNum()
    {
        var gold = (Singleton<WorldMgr>.Instance.GetUnBlockPirce());
        if (gold.Count() > 0)
        {
            var ratio = UnityEngine.Random.Range(0.7f, 0.9f);
            var num = (int) (gold[0] * ratio);
            return num <1000 ? 1000 : num;
        }

        return 1000f;
    }
}
