/*
 * Drives the dialog for one warehouse, chosen by _attachId. It lists the warehouse's NPC slots
 * with hire or upgrade buttons and shows its capacity and upgrade cost. Each click spends gold
 * through MoneyMgr, updates FarmerMgr or the warehouse, then redraws from the managers' state.
 * Slot buttons are rebound on each redraw, and a slot can be hired only when the slot before it is
 * hired. A tip image shows on the first opening on this device only.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Farm.NetRequest;

public class WarehouseView : DialogBase
{
    #region SerializeField
    [SerializeField]
    private NpcItem[] npcList;
    [SerializeField]
    private Button btnUpgrade;
    [SerializeField]
    private Text textWarehouseLevel;
    [SerializeField]
    private Text textUpgradeState;
    [SerializeField]
    private Text textUpgradeGold;
    [SerializeField]
    private Text textWarehouseInfo;
    [SerializeField]
    private Image finTip;
    #endregion

    private const string FIN_TIP_KEY = "fintip";
    /// <summary>
    /// Base work speed in percent; each farmer level adds _addSpeed on top.
    /// </summary>
    private const float BASE_SPEED = 100f;

    /// <summary>
    /// Stays -1 until SetAttachId is called; UpdateNpcInfo draws nothing while it is -1.
    /// </summary>
    private int _attachId = -1;

    protected override void InitUI()
    {
        base.InitUI();
        UpdateNpcInfo();
        
        UpdateWarehouseInfo();

        UpdateFinTip();
    }

    protected override void InitEvent()
    {
        base.InitEvent();
        btnUpgrade.onClick.AddListener(OnClickBtnUpgrade);
    }

    public void SetAttachId(int id)
    {
        _attachId = id;
    }

    private void UpdateFinTip()
    {
        // The PlayerPrefs key is written the first time the tip shows, so later calls, including
        // the one after a hire, hide it.
        if (finTip != null && (!PlayerPrefs.HasKey(FIN_TIP_KEY)))
        {
            finTip.gameObject.SetActive(true);
            PlayerPrefs.SetInt(FIN_TIP_KEY, 1);
        }
        else if (finTip != null)
        {
            finTip.gameObject.SetActive(false);
        }

    }

    private void OnClickBtnUpgrade()
    {
        WarehouseInfo warehouseInfo;
        if (!Singleton<MoneyMgr>.Instance.GetWarehouseInfo(_attachId, out warehouseInfo))
            return;
        AutoConfig.o_config_warehouse warehouseConfig;
        if (!Singleton<AutoConfig>.Instance.o_config_warehouse_map.TryGetValue(_attachId, out warehouseConfig))
            return;

        // upgradeGold holds one cost per level and is indexed by the current level. With 3
        // entries, level 2 pays upgradeGold[2] and level 3 has no further upgrade.
        if (warehouseConfig.upgradeGold.Count <= warehouseInfo._level)
            return;

        int price = Convert.ToInt32(warehouseConfig.upgradeGold[warehouseInfo._level]);
        // Gold is taken before the upgrade is applied; if ConsumeGold fails, nothing changes.
        if (!Singleton<MoneyMgr>.Instance.ConsumeGold(price))
            return;
        if (!Singleton<MoneyMgr>.Instance.OnWarehouseUpgrade(_attachId))
            return;

        UpdateWarehouseInfo();
        // Other listeners learn of the upgrade through this event, keyed by the warehouse id.
        Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.WarehouseUpgrade, _attachId);
    }

    private void UpdateNpcInfo()
    {
        if (_attachId == -1)
            return;
        AutoConfig.o_config_warehouse warehouseConfig;
        if (!Singleton<AutoConfig>.Instance.o_config_warehouse_map.TryGetValue(_attachId, out warehouseConfig))
            return;

        // True for the first slot and after a hired slot; a slot can be hired only while this is
        // true.
        bool preNpcActive = true;
        for (int i = 0; i < npcList.Length; i++)
        {
            sFarmerInfo farmerInfo;
            // No farmer in slot i means the slot is offered for hire.
            if (!Singleton<FarmerMgr>.Instance.GetFarmerInfo(_attachId, i, out farmerInfo))
            {
                NpcItem npcItem = npcList[i];
                AutoConfig.sNpcInfo npcInfo = warehouseConfig.npcInfo[i];
                int blockIndex = npcInfo._blockId;
                npcItem.UpdateWorkTip(_attachId, i);

                // A slot whose block is not built is hidden and leaves preNpcActive unchanged, so
                // the next slot is judged by the slot before this one.
                if (!Singleton<WorldMgr>.Instance.CheckBlockExist(blockIndex))
                {
                    npcItem.btn.gameObject.SetActive(false);
                    npcItem.textLevel.text = "";
                    continue;
                }
                npcItem.btn.gameObject.SetActive(true);

                // Per-iteration copies for the closure; capturing the shared for variable i would
                // give every listener its final value.
                int itemIndex = i;
                int price = npcInfo._price;
                npcItem.ShowActiveInfo(price, preNpcActive);

                float gold = Singleton<MoneyMgr>.Instance.GetGold();
                // The listener is replaced only when hiring is allowed. With 500 gold and price
                // 800, the button is greyed by ShowActiveInfo and no new listener is bound.
                if (preNpcActive && gold >= price)
                {
                    npcItem.btn.onClick.RemoveAllListeners();
                    npcItem.btn.onClick.AddListener(delegate ()
                    {
                        if (Singleton<MoneyMgr>.Instance.ConsumeGold(price))
                        {
                            // A new farmer starts at level 0 on the slot's block.
                            Singleton<FarmerMgr>.Instance.AddFarmer(_attachId, itemIndex, 0, blockIndex);
                            Singleton<GuideMgr>.Instance.TrackNewerHireWork();
                            StartCoroutine(GameNetMgr.SendPlayerRecordLog(new PlayerRecord(PlayerPrefs.GetInt(StorageMgr.USER_ID),-1, -1, blockIndex)));
                        }
                        // The redraws run even when ConsumeGold fails, so the view follows the
                        // current gold.
                        UpdateFinTip();
                        UpdateNpcInfo();
                        UpdateWarehouseInfo();
                    });
                }
                npcItem.textLevel.text = "";

                // Only the first unhired slot can be hireable; the slots after it see false until
                // it is hired.
                preNpcActive = false;
            }
            else
            {
                NpcItem npcItem = npcList[i];
                npcItem.UpdateWorkTip(_attachId, i);
                // At max level the row shows only the total speed. Level 5 with _addSpeed 10 gives
                // 150.
                if (farmerInfo._level >= warehouseConfig.npcInfo[i]._maxLevel)
                {
                    float allSpeed = farmerInfo._level * warehouseConfig.npcInfo[i]._addSpeed + BASE_SPEED;
                    npcItem.SetMaxLevel(allSpeed);
                    preNpcActive = true;
                    continue;
                }

                float npcAllSpeed = farmerInfo._level * warehouseConfig.npcInfo[i]._addSpeed + BASE_SPEED;  
                int upgradePrice = warehouseConfig.npcInfo[i]._upgradePrice;
                npcItem.ShowUpgradeInfo(upgradePrice, npcAllSpeed, warehouseConfig.npcInfo[i]._addSpeed);

                float gold = Singleton<MoneyMgr>.Instance.GetGold();
                int price = warehouseConfig.npcInfo[i]._upgradePrice;
                int itemIndex = i;
                // With too little gold the previous listener (the hire one, after a hire) is removed
                // and no new one is added.
                npcItem.btn.onClick.RemoveAllListeners();
                if (gold >= price)
                {
                    npcItem.btn.onClick.AddListener(delegate ()
                    {
                        if (Singleton<MoneyMgr>.Instance.ConsumeGold(price))
                        {
                            Singleton<FarmerMgr>.Instance.UpgradeNpc(_attachId, itemIndex);
                        }
                        UpdateNpcInfo();
                        UpdateWarehouseInfo();
                    });
                }
                // Levels start at 0, so a level 0 farmer shows LV1.
                npcItem.textLevel.text = string.Format("LV{0}", farmerInfo._level + 1);
                preNpcActive = true;
            }
        }
        
    }

    private void UpdateWarehouseInfo()
    {
        WarehouseInfo warehouseInfo;
        if (!Singleton<MoneyMgr>.Instance.GetWarehouseInfo(_attachId, out warehouseInfo))
            return;
        AutoConfig.o_config_warehouse warehouseConfig;
        if (!Singleton<AutoConfig>.Instance.o_config_warehouse_map.TryGetValue(_attachId, out warehouseConfig))
            return;

        int warehouseCapacity = Singleton<MoneyMgr>.Instance.GetWarehouseCapacity(_attachId);
        // Three lines of the same capacity and per-upgrade gain, for example 300(+50) on each.
        textWarehouseInfo.text = string.Format("<color=#000000>{0}</color><color=#008000>(+{1})</color>\n<color=#000000>{0}</color><color=#008000>(+{1})</color>\n<color=#000000>{0}</color><color=#008000>(+{1})</color>", warehouseCapacity, warehouseConfig.upgradeCapacity);

        // Past the last cost entry the warehouse is at its top level: the button is hidden and the
        // cost text is left as it was.
        if (warehouseConfig.upgradeGold.Count <= warehouseInfo._level)
        {
            btnUpgrade.gameObject.SetActive(false);
            textWarehouseLevel.text = "已满级";
            return;
        }
        textUpgradeState.text = "升级";
        textWarehouseLevel.text = string.Format("level:{0}", warehouseInfo._level);
        int warehouseGoldCost = Convert.ToInt32(warehouseConfig.upgradeGold[warehouseInfo._level]);
        textUpgradeGold.text = MathUtils.GetShowNum(warehouseGoldCost);
        // btn0 marks an unaffordable cost and btn2 an affordable one; the click handler still
        // checks gold through ConsumeGold.
        if (Singleton<MoneyMgr>.Instance.GetGold() < warehouseGoldCost)
        {
            Sprite spr = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslButton, "btn0");
            if (spr != null)
                btnUpgrade.image.sprite = spr;
        }
        else
        {
            Sprite spr = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslButton, "btn2");
            if (spr != null)
                btnUpgrade.image.sprite = spr;
        }
    }
}
