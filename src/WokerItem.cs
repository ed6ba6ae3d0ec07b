/*
 * Fills one worker row for a warehouse slot, given the warehouse id and slot index. An unhired
 * slot gets a hire button, and a hired one gets either an upgrade button or a max-level line.
 * Clicks spend gold, update FarmerMgr and redraw the same row through UpdateNpcInfo. The slot's
 * work icon comes from the warehouse's item map, and button sprites change with whether the player
 * can afford the price.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WokerItem : MonoBehaviour
{
    public Button btn;
    public Text textLevel;
    public Text textState;
    public Text textInfo;
    public Text textNum;
    public Image workTip;
    [SerializeField]
    private Image imgGold;

    /// <summary>
    /// Base speed in percent; each level adds the slot's _addSpeed.
    /// </summary>
    private const float BASE_SPEED = 100f;


    public void ShowActiveInfo(int price, bool pre_npc_active)
    {
        textState.text = "解锁";
        textNum.text = MathUtils.GetShowNum(price);

        float gold = Singleton<MoneyMgr>.Instance.GetGold();
        // Greyed when the previous slot is not hired or gold is short. For example, 300 gold
        // against price 500 gives btn0.
        if (!pre_npc_active || gold < price)
        {
            Sprite spr = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslButton, "btn0");
            if (spr != null)
                btn.image.sprite = spr;
        }
        else
        {
            Sprite spr = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslButton, "btn2");
            if (spr != null)
                btn.image.sprite = spr;
        }
    }

    public void SetWorkerInfo(int attachId, int index)
    {
        UpdateNpcInfo(attachId, index);
    }

    public void UpdateNpcInfo(int attachId, int index)
    {
        AutoConfig.o_config_warehouse warehouseConfig;
        if (!Singleton<AutoConfig>.Instance.o_config_warehouse_map.TryGetValue(attachId, out warehouseConfig))
            return;
        // Starts true on each call and is not carried between rows, so here the hire button
        // depends only on gold.
        bool preNpcActive = true;
        UpdateWorkTip(attachId, index);

        sFarmerInfo farmerInfo;
        if (!Singleton<FarmerMgr>.Instance.GetFarmerInfo(attachId, index, out farmerInfo))
        {
            AutoConfig.sNpcInfo npcInfo = warehouseConfig.npcInfo[index];
            int blockIndex = npcInfo._blockId;

            // When the slot's block is missing, nothing is activated and the row keeps the
            // template's look.
            if (Singleton<WorldMgr>.Instance.CheckBlockExist(blockIndex))
            {
                ActiveUI();
                int price = npcInfo._price;
                ShowActiveInfo(price, preNpcActive);

                float gold = Singleton<MoneyMgr>.Instance.GetGold();
                if (preNpcActive && gold >= price)
                {
                    // Old listeners are removed first so one click runs a single hire.
                    btn.onClick.RemoveAllListeners();
                    btn.onClick.AddListener(delegate ()
                    {
                        if (Singleton<MoneyMgr>.Instance.ConsumeGold(price))
                        {
                            // The new farmer starts at level 0 on the slot's block; the row is
                            // redrawn below whether or not gold was spent.
                            Singleton<FarmerMgr>.Instance.AddFarmer(attachId, index, 0, blockIndex);

                            Singleton<GuideMgr>.Instance.TrackNewerHireWork();
                            StartCoroutine(Farm.NetRequest.GameNetMgr.SendPlayerRecordLog(new PlayerRecord(PlayerPrefs.GetInt(StorageMgr.USER_ID),-1, -1, blockIndex)));
                        }
                        UpdateNpcInfo(attachId,index);
                    });
                }
                textLevel.text = "";
                textInfo.text = "";
                preNpcActive = false;
            }
        }
        else
        {
            ActiveUI();
            // Max-level total: level 4 with _addSpeed 5 gives 120.
            if (farmerInfo._level >= warehouseConfig.npcInfo[index]._maxLevel)
            {
                //已满级
                float allSpeed = farmerInfo._level * warehouseConfig.npcInfo[index]._addSpeed + BASE_SPEED;
                SetMaxLevel(allSpeed);
                preNpcActive = true;
                return;
            }
            float npcAllSpeed = farmerInfo._level * warehouseConfig.npcInfo[index]._addSpeed + BASE_SPEED;
            int upgradePrice = warehouseConfig.npcInfo[index]._upgradePrice;
            ShowUpgradeInfo(upgradePrice, npcAllSpeed, warehouseConfig.npcInfo[index]._addSpeed);

            float gold = Singleton<MoneyMgr>.Instance.GetGold();
            int price = warehouseConfig.npcInfo[index]._upgradePrice;
            // Cleared before the gold check, so an unaffordable upgrade leaves the button with no
            // action.
            btn.onClick.RemoveAllListeners();
            if (gold >= price)
            {
                btn.onClick.AddListener(delegate ()
                {
                    if (Singleton<MoneyMgr>.Instance.ConsumeGold(price))
                    {
                            Singleton<FarmerMgr>.Instance.UpgradeNpc(attachId, index);
                    }

                        UpdateNpcInfo(attachId,index);
                });
            }
            // Levels start at 0, so level 0 shows LV1.
            textLevel.text = string.Format("LV{0}", farmerInfo._level + 1);
            preNpcActive = true;
        }
    }

    public void ActiveUI()
    {
        imgGold.gameObject.SetActive(true);
        workTip.gameObject.SetActive(true);
        textState.gameObject.SetActive(true);
        textNum.gameObject.SetActive(true);
        textLevel.gameObject.SetActive(true);
    }

    public void UpdateWorkTip(int attachId, int itemIndex)
    {
        SceneBlock block;
        // The warehouse info is looked up by the index of the block stored under attachId.
        Singleton<WorldMgr>.Instance.GetBlock(attachId, out block);
        int attachBlockIndex = block.GetIndex();
        WarehouseInfo warehouseInfo;
        if (!Singleton<MoneyMgr>.Instance.GetWarehouseInfo(attachBlockIndex, out warehouseInfo))
            return;
        // Keys are taken in the map's enumeration order, and itemIndex picks one as the icon name.
        // For example, keys 101 and 205 give slot 1 the sprite named 205.
        int[] harvestsWork = warehouseInfo._itemInfoMap.Keys.ToArray();
        Sprite harvestSpr = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.PlantIcon, harvestsWork[itemIndex].ToString());
        if (harvestSpr != null)
            workTip.sprite = harvestSpr;
    }

    public void ShowUpgradeInfo(int price, float allSpeed, float addSpeed)
    {
        imgGold.gameObject.SetActive(true);
        btn.gameObject.SetActive(true);
        textState.text = "升级";
        textNum.text = MathUtils.GetShowNum(price);
        // For example, allSpeed 130 and addSpeed 10 read 130%(+10%).
        textInfo.text = string.Format("{0}%<color=#008000>(+{1}%)</color>", allSpeed, addSpeed);

        if (Singleton<MoneyMgr>.Instance.GetGold() >= price)
        {
            // btn1 for an affordable upgrade, btn0 otherwise.
            Sprite spr = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslButton, "btn1");
            if (spr != null)
                btn.image.sprite = spr;
        }
        else
        {
            Sprite spr = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslButton, "btn0");
            if (spr != null)
                btn.image.sprite = spr;
        }
    }

    public void SetMaxLevel(float allSpeed)
    {
        // Hides the gold icon and the button, so a max-level row has nothing left to click.
        textLevel.text = "已满级";
        imgGold.gameObject.SetActive(false);
        btn.gameObject.SetActive(false);
        textInfo.text = string.Format("{0}%", allSpeed);
    }

}
