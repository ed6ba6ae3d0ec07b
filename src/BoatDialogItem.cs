/*
 * Renders one upgrade row for a boat stat and carries out its upgrade. SetConfig stores the config
 * row and calls ItemRender, which reads the saved level for Id from StorageMgr, shows the current
 * and next values and the cost of the next step, and rebinds the upgrade button. A click spends
 * gold or diamonds, or plays a video whose end callback OnVideoPlayEnd does the upgrade. A
 * successful upgrade writes the new level, fires SkillLevelChange and renders again.
 */
using static AutoConfig;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoatDialogItem : MonoBehaviour
{
    /// <summary>
    /// Key into the saved BoatLevel map; it must be set before SetConfig, because ItemRender reads
    /// it at once.
    /// </summary>
    public int Id;
    public Text TextName;
    public Text TextValue;
    public Text TextCondition;
    public Button BtnUpgrade;
    public Text TextGold;
    public Image ImgGold;
    public Image ImgAd;
    private o_config_boat _config;

    public void SetConfig(o_config_boat config)
    {
        _config = config;
        ItemRender();
    }

    public void ItemRender()
    {
        TextName.text = _config.name;
        // A render adds at most one click handler further down, so the old one is cleared first;
        // without this, a second render would stack handlers and charge twice per click.
        BtnUpgrade.onClick.RemoveAllListeners();

        //获取当前等级和下一等级
        if (!Singleton<StorageMgr>.Instance.sData.BoatLevel.TryGetValue(Id, out var currentLevel))
        {
            // A boat that was never upgraded has no entry yet, so it is stored as level 0 here;
            // this also means OnVideoPlayEnd finds the key later.
            Singleton<StorageMgr>.Instance.sData.BoatLevel.Add(Id, 0);
            currentLevel = 0;
        }

        var nextLevel = currentLevel + 1;
        // The cost array holds one entry per upgrade; with 4 costs, level 4 is shown as maxed.
        var count = _config.cost.Length;

        //判断是否满级
        if (nextLevel > count)
        {
            var curValue = _config.attr + _config.add * currentLevel;
            TextValue.text = $"<color=cyan>{curValue}</color>";
            TextGold.text = "已满级";
            // The listeners were removed above, so a maxed row has a disabled button with no
            // handler.
            BtnUpgrade.interactable = false;
            return;
        }

        //显示不同数据
        var currentValue = _config.attr + _config.add * currentLevel; //当前收益
        // Value grows linearly: with attr 10, add 5 and level 2 this shows 20 >> 25.
        var nextValue = _config.attr + _config.add * nextLevel; //下一级收益
        TextValue.text = $"<color=cyan>{currentValue}</color> <color=#117799>>></color><color=red>{nextValue}</color>";


        //消耗
        var coinInfo = _config.cost[currentLevel];
        switch (coinInfo._coinType)
        {
            case eCoinType.Gold:
            case eCoinType.Diamond:
                ImgGold.gameObject.SetActive(true);
                ImgAd.gameObject.SetActive(false);
                ImgGold.sprite = UITools.GetCoinIcon(coinInfo._coinType);
                TextGold.text = coinInfo._num.ToString();
                break;

            case eCoinType.AD:
                ImgGold.gameObject.SetActive(false);
                ImgAd.gameObject.SetActive(true);
                TextGold.text = $"观看广告";
                break;
        }

        BtnUpgrade.interactable = true;
        // The handler captures coinInfo and nextLevel from this render, and each successful
        // upgrade renders again, replacing it with one for the new level; if ConsumeGold or
        // ConsumeDiamond returns false, nothing changes.
        BtnUpgrade.onClick.AddListener(
            () =>
            {
                switch (coinInfo._coinType)
                {
                    case eCoinType.Gold:
                        if (Singleton<MoneyMgr>.Instance.ConsumeGold(coinInfo._num))
                        {
                            Singleton<StorageMgr>.Instance.sData.BoatLevel[Id] = nextLevel;
                            Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.SkillLevelChange);
                            ItemRender();
                        }

                        break;

                    case eCoinType.Diamond:
                        if (Singleton<MoneyMgr>.Instance.ConsumeDiamond(coinInfo._num))
                        {
                            Singleton<StorageMgr>.Instance.sData.BoatLevel[Id] = nextLevel;
                            Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.SkillLevelChange);
                            ItemRender();
                        }

                        break;

                    // The ad path does not upgrade here; the level is raised only when the video
                    // callback OnVideoPlayEnd runs.
                    case eCoinType.AD:
                        Dictionary<string, object> data = new Dictionary<string, object>();
                        TalkingDataSDK.OnEvent("钓鱼-广告点击", data);
                        Singleton<ADMgr>.Instance.ShowVideoSimplicity(OnVideoPlayEnd);
                        break;
                }
            }
        );
    }

    private void OnVideoPlayEnd()
    {
        // Adds one to whatever level is stored at that moment, not the nextLevel captured when the
        // row was rendered.
        if (Singleton<StorageMgr>.Instance.sData.BoatLevel.TryGetValue(Id, out var currentLevel))
        {
            Singleton<StorageMgr>.Instance.sData.BoatLevel[Id] = currentLevel + 1;
            Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.SkillLevelChange);
            ItemRender();
        }

        // The reward request runs as a coroutine on this component, with all its arguments given
        // as literals.
        StartCoroutine(Farm.NetRequest.GameNetMgr.SendADReward(7, "", 1009, 102, 0, 0, ""));

        Dictionary<string, object> data = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("钓鱼-广告完成", data);
    }
}
