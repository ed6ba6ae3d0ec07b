/*
 * Floats a billboard over a warehouse block and shows, for up to four stored items, an icon, a
 * fill slider and a count against the warehouse capacity. SetAttachId binds it to a block, loads
 * the icons once and fills the counts, and Update then keeps it positioned over the block every
 * frame. The counts are refreshed again on enable and whenever the item-change, resource-reset or
 * upgrade events fire; all three events go to the same handler. Until SetAttachId resolves a
 * block, positioning and refreshes return early.
 */
using System.Linq;
using MEvent;
using UnityEngine;
using UnityEngine.UI;

public class WarehouseBillboard : MonoBehaviour
{
    [SerializeField] private Slider slider1;
    [SerializeField] private Image imgIcon1;
    [SerializeField] private Text textNum1;

    [SerializeField] private Slider slider2;
    [SerializeField] private Image imgIcon2;
    [SerializeField] private Text textNum2;

    [SerializeField] private Slider slider3;
    [SerializeField] private Image imgIcon3;
    [SerializeField] private Text textNum3;

    [SerializeField] private Slider slider4;
    [SerializeField] private Image imgIcon4;
    [SerializeField] private Text textNum4;

    public Transform[] plantIcons;

    private SceneBlock _attachBlock;

    private Slider[] _sliders;
    private Image[] _images;
    private Text[] _texts;

    private EventObject _warehouseItemChangeEO;
    private EventObject _resetWarehouseResourceEO;
    private EventObject _warehouseUpgradeEO;

    /// <summary>
    /// Packs the four serialized slots into arrays so UpdateItemInfo can address them by row index.
    /// </summary>
    void Awake()
    {
        _sliders = new Slider[] {slider1, slider2, slider3, slider4};
        _images = new Image[] {imgIcon1, imgIcon2, imgIcon3, imgIcon4};
        _texts = new Text[] {textNum1, textNum2, textNum3, textNum4};
    }

    void Start()
    {
        // The returned bindings are kept so OnDestroy can release exactly these three
        // subscriptions.
        _warehouseItemChangeEO = Singleton<EventSystem>.Instance.Bind(eEventType.WarehouseItemChange, OnWarehouseItemChange);
        _resetWarehouseResourceEO = Singleton<EventSystem>.Instance.Bind(eEventType.ResetWarehouseResource, OnWarehouseItemChange);
        _warehouseUpgradeEO = Singleton<EventSystem>.Instance.Bind(eEventType.WarehouseUpgrade, OnWarehouseItemChange);
    }

    void OnDestroy()
    {
        Singleton<EventSystem>.Instance.UnBind(_warehouseItemChangeEO);
        Singleton<EventSystem>.Instance.UnBind(_resetWarehouseResourceEO);
        Singleton<EventSystem>.Instance.UnBind(_warehouseUpgradeEO);
    }

    private void OnEnable()
    {
        // Refreshes the counts each time the billboard is shown again; before SetAttachId this
        // returns at the null check.
        UpdateItemInfo();
    }

    public void SetAttachId(int attachId)
    {
        Singleton<WorldMgr>.Instance.GetBlock(attachId, out _attachBlock);

        InitItemIcon();
        UpdateItemInfo();
    }

    void Update()
    {
        if (_attachBlock == null)
        {
            return;
        }

        Vector3 pos = _attachBlock.transform.position;
        Vector3 point = Camera.main.WorldToScreenPoint(pos);
        // Converts the block's world position to screen space and lifts the billboard 400 pixels
        // above it, so it follows the block as the camera moves.
        point.y += 400;
        transform.position = point;
    }

    private void OnWarehouseItemChange(params object[] args)
    {
        UpdateItemInfo();
    }

    private void InitItemIcon()
    {
        if (_attachBlock == null)
        {
            return;
        }

        int index = _attachBlock.GetIndex();

        WarehouseInfo warehouse;
        if (!Singleton<MoneyMgr>.Instance.GetWarehouseInfo(index, out warehouse))
        {
            return;
        }

        // Icons follow the key order of the warehouse item map. The first three are set
        // unconditionally, so the warehouse is expected to hold at least three item ids; the
        // fourth is set only if it exists.
        var ids = warehouse._itemInfoMap.Keys.ToArray();

        Sprite icon = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.PlantIcon, ids[0].ToString());
        if (icon != null)
        {
            imgIcon1.sprite = icon;
        }

        icon = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.PlantIcon, ids[1].ToString());
        if (icon != null)
        {
            imgIcon2.sprite = icon;
        }

        icon = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.PlantIcon, ids[2].ToString());
        if (icon != null)
        {
            imgIcon3.sprite = icon;
        }

        if (ids.Length <= 3)
        {
            return;
        }

        icon = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.PlantIcon, ids[3].ToString());
        if (icon != null)
        {
            imgIcon4.sprite = icon;
        }
    }

    private void UpdateItemInfo()
    {
        if (_attachBlock == null)
        {
            return;
        }

        int index = _attachBlock.GetIndex();

        WarehouseInfo warehouse;
        if (!Singleton<MoneyMgr>.Instance.GetWarehouseInfo(index, out warehouse))
        {
            return;
        }

        var configMap = Singleton<AutoConfig>.Instance.o_config_shop_map;
        // Every item shares this single capacity, so each slider is the item count divided by it:
        // 40 items against capacity 100 gives 0.4.
        var capacity = Singleton<MoneyMgr>.Instance.GetWarehouseCapacity(index);
        var enumerator = warehouse._itemInfoMap.GetEnumerator();
        int i = 0;
        while (enumerator.MoveNext())
        {
            ItemInfo info = enumerator.Current.Value;
            AutoConfig.o_config_shop shopConfig;
            // Only items with a shop config get a row, and i advances only for them, so rows fill
            // from the first slot without gaps.
            if (configMap.TryGetValue(info._itemId, out shopConfig))
            {
                plantIcons[i].gameObject.SetActive(true);
                _sliders[i].value = info._itemNum * 1.0f / capacity;
                // A count exactly equal to capacity replaces the fraction text with the
                // full-warehouse label.
                if (info._itemNum == capacity)
                {
                    _texts[i].text = "仓库已满";
                }
                else
                {
                    _texts[i].text = $"{info._itemNum}/{capacity}";
                }

                i++;
            }
        }
    }
}
