/*
 * Renders one warehouse cell: capacity text, level, a fill slider over all stored items, item
 * icons, and an upgrade button priced from the warehouse config. SetWarehouseInfo stores the
 * warehouse and runs the refresh. The upgrade click spends gold, upgrades through MoneyMgr,
 * re-runs the refresh and fires a WarehouseUpgrade event for other views. The warehouse level
 * indexes the config's upgradeGold list, and a level at or past its end counts as max level.
 */
using System;
using System.Linq;
using MEvent;
using UnityEngine;
using UnityEngine.UI;

public class WareHouseItem : MonoBehaviour
{
    [SerializeField] public Button btn;
    [SerializeField] public Text textLevel;
    [SerializeField] public Text textState;
    [SerializeField] public Text textInfo;
    [SerializeField] public Text textNum;
    [SerializeField] public Slider sliderProgress;

    [SerializeField] Image imgGold;

    public Image[] workTip;

    //---not ui
    private WarehouseInfo _warehouseInfo;

    /// <summary>
    /// 显示解锁信息
    /// </summary>
    public void ShowActiveInfo(int price, bool pre_npc_active)
    {
        imgGold.gameObject.SetActive(true);
        btn.gameObject.SetActive(true);

        textState.text = "解锁";
        textNum.text = MathUtils.GetShowNum(price);

        //判断 是否豆啊 了可以解锁条件
        float ownGold = Singleton<MoneyMgr>.Instance.GetGold();
        // Same rule as the NPC row: "btn2" only when the previous one is active and gold covers
        // the price, otherwise "btn0".
        if (!pre_npc_active || ownGold < price)
        {
            Sprite icon = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslButton, "btn0");
            if (icon != null)
            {
                btn.image.sprite = icon;
            }
        }
        else
        {
            Sprite icon = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslButton, "btn2");
            if (icon != null)
            {
                btn.image.sprite = icon;
            }
        }
    }

    public void SetWarehouseInfo(WarehouseInfo warehouse)
    {
        _warehouseInfo = warehouse;

        UpdateWarehouseInfo(_warehouseInfo._index);
        UpdateWorkTip();
    }

    private void UpdateWarehouseInfo(int index)
    {
        AutoConfig.o_config_warehouse warehouse;
        if (!Singleton<AutoConfig>.Instance.o_config_warehouse_map.TryGetValue(index, out warehouse))
        {
            return;
        }

        WarehouseInfo info;
        // Level and capacity are read from the warehouse that MoneyMgr returns for this index.
        if (!Singleton<MoneyMgr>.Instance.GetWarehouseInfo(index, out info))
        {
            return;
        }

        int capacity = Singleton<MoneyMgr>.Instance.GetWarehouseCapacity(info._index);
        textInfo.text =
            $"<color=#000000>{capacity}</color><color=#008000>(+{warehouse.upgradeCapacity})</color>\n" +
            $"<color=#000000>{capacity}</color><color=#008000>(+{warehouse.upgradeCapacity})</color>\n" +
            $"<color=#000000>{capacity}</color><color=#008000>(+{warehouse.upgradeCapacity})</color>";

        ActiveUI();

        // upgradeGold holds one price per level, so its count is the number of possible upgrades.
        // With three prices, level 3 is max and the button is hidden.
        if (warehouse.upgradeGold.Count <= info._level)
        {
            btn.gameObject.SetActive(false);
            textLevel.text = "已满级";
            return;
        }

        var ids = _warehouseInfo._itemInfoMap.Keys.ToArray();
        int currentCapacity = Singleton<MoneyMgr>.Instance.GetWarehouseCurrentCapacity(info._index);
        // The slider spans the space of all item slots together: capacity 100 with three items and
        // 150 stored gives 150 / 300 = 0.5.
        sliderProgress.value = (currentCapacity * 1.0f) / (capacity * ids.Length);

        textState.text = "升级";
        textLevel.text = $"level:{info._level}";
        // The price of the next upgrade is the entry at the current level, so level 0 reads
        // upgradeGold[0].
        int needGold = Convert.ToInt32(warehouse.upgradeGold[info._level]);
        textNum.text = MathUtils.GetShowNum(needGold);

        if (Singleton<MoneyMgr>.Instance.GetGold() < needGold)
        {
            Sprite icon = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslButton, "btn0");
            if (icon != null)
            {
                btn.image.sprite = icon;
            }
        }
        else
        {
            Sprite icon = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslButton, "btn2");
            if (icon != null)
            {
                btn.image.sprite = icon;
            }

            // Clearing before adding keeps a single upgrade listener, even though this method runs
            // again after every upgrade.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(OnClickBtnUpgrade);
        }
    }

    private void OnClickBtnUpgrade()
    {
        AutoConfig.o_config_warehouse warehouse;
        if (!Singleton<AutoConfig>.Instance.o_config_warehouse_map.TryGetValue(_warehouseInfo._index, out warehouse))
        {
            return;
        }

        if (warehouse.upgradeGold.Count <= _warehouseInfo._level)
        {
            return;
        }

        int needGold = Convert.ToInt32(warehouse.upgradeGold[_warehouseInfo._level]);
        // The && skips the upgrade call when ConsumeGold returns false, so the warehouse is
        // upgraded only if the gold was spent.
        if (Singleton<MoneyMgr>.Instance.ConsumeGold(needGold)
            && Singleton<MoneyMgr>.Instance.OnWarehouseUpgrade(_warehouseInfo._index))
        {
            UpdateWarehouseInfo(_warehouseInfo._index);
            // The refresh runs before the event fires, so billboards listening for
            // WarehouseUpgrade redraw against the already-upgraded state.
            Singleton<EventSystem>.Instance.Fire(eEventType.WarehouseUpgrade, _warehouseInfo._index);
        }
    }

    private void ActiveUI()
    {
        var ids = _warehouseInfo._itemInfoMap.Keys.ToArray();
        // One tip image is shown per stored item id, so workTip needs at least as many entries as
        // the warehouse has items.
        for (int i = 0; i < ids.Length; i++)
        {
            workTip[i].gameObject.SetActive(true);
        }

        textLevel.gameObject.SetActive(true);
        imgGold.gameObject.SetActive(true);
        textNum.gameObject.SetActive(true);
        sliderProgress.gameObject.SetActive(true);
    }

    public void UpdateWorkTip()
    {
        var ids = _warehouseInfo._itemInfoMap.Keys.ToArray();
        for (int i = 0; i < ids.Length; i++)
        {
            Sprite icon = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.PlantIcon, ids[i].ToString());
            if (icon != null)
            {
                workTip[i].sprite = icon;
            }
        }
    }

    public void SetMaxLevel(float allSpeed)
    {
        textLevel.text = "已满级";

        imgGold.gameObject.SetActive(false);
        btn.gameObject.SetActive(false);

        textInfo.text = $"{allSpeed}%";
    }
}
