/*
 * Drives one NPC row's button and labels. ShowActiveInfo sets the row up as an unlock offer,
 * ShowUpgradeInfo sets it up as an upgrade offer, and SetMaxLevel hides the cost and button. Both
 * offer methods compare the player's gold from MoneyMgr with the price to pick the button sprite.
 * UpdateWorkTip shows the icon of one item stored in the warehouse of the block the NPC is
 * attached to.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NpcItem : MonoBehaviour
{
    public Image head;

    public Button btn;

    public Text textLevel;
    public Text textState;
    public Text textInfo;
    public Text textNum;

    public Image workTip;

    [SerializeField] Image imgGold;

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
        // "btn2" is used only when the previous NPC is active and gold covers the price; if either
        // fails, "btn0" is used. Example: price 500, gold 800 and pre_npc_active false gives
        // "btn0".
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

    public void UpdateWorkTip(int attachId, int itemIndex)
    {
        SceneBlock attachBlock;
        Singleton<WorldMgr>.Instance.GetBlock(attachId, out attachBlock);
        // The block's index selects the warehouse, and itemIndex then picks a key by its position
        // in the warehouse's item map enumeration.
        int index = attachBlock.GetIndex();

        WarehouseInfo warehouseInfo;
        if (!Singleton<MoneyMgr>.Instance.GetWarehouseInfo(index, out warehouseInfo))
        {
            return;
        }

        var ids = warehouseInfo._itemInfoMap.Keys.ToArray();

        Sprite icon = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.PlantIcon, ids[itemIndex].ToString());
        if (icon != null)
        {
            workTip.sprite = icon;
        }
    }

    public void ShowUpgradeInfo(int price, float allSpeed, float addSpeed)
    {
        imgGold.gameObject.SetActive(true);
        btn.gameObject.SetActive(true);

        textState.text = "升级";
        textNum.text = MathUtils.GetShowNum(price);
        // Shows the total speed followed by the increment in green rich text, so allSpeed 30 and
        // addSpeed 5 render as "30%(+5%)".
        textInfo.text = $"{allSpeed}%<color=#008000>(+{addSpeed}%)</color>";

        // Affordable upgrades use "btn1" rather than "btn2", and gold exactly equal to the price
        // counts as affordable.
        if (Singleton<MoneyMgr>.Instance.GetGold() >= price)
        {
            Sprite icon = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslButton, "btn1");
            if (icon != null)
            {
                btn.image.sprite = icon;
            }
        }
        else
        {
            Sprite icon = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslButton, "btn0");
            if (icon != null)
            {
                btn.image.sprite = icon;
            }
        }
    }

    //设置最大级别
    public void SetMaxLevel(float allSpeed)
    {
        textLevel.text = "已满级";

        imgGold.gameObject.SetActive(false);
        btn.gameObject.SetActive(false);

        textInfo.text = $"{allSpeed}%";
    }
}
