/*
 * Shows one sub-shop panel at a time inside Content, picked from a fixed list of five UI types.
 * InitUI wires each toggle under the toggle group to OnToggleValueChange by its child index, then
 * opens the first panel. The arrow buttons move _index with wraparound. Every switch destroys the
 * panel held in _selectLayer, then loads the prefab for the new type from the asset bundle manager
 * and parents it under Content. Toggles, arrows and ChangeShop all share _index as the cursor, so
 * the child order of the toggles must match the order of _uiList.
 */
using UnityEngine;
using UnityEngine.UI;
using static AutoConfig;
using System;
using MEvent;

public class ShopView : LayerBase
{
    /// 一级页签
    [SerializeField] private Transform Content;

    /// toggle组
    [SerializeField] private ToggleGroup toggleGroup;

    /// 左箭头
    [SerializeField] private Button BtnArrowLeft;
    /// 右箭头
    [SerializeField] private Button BtnArrowRight;
    //一级ui
    private eUIType[] _uiList = new eUIType[] {
        eUIType.VehicleShopView,
        eUIType.SkinShopView,
        eUIType.DiamondShopView,
        eUIType.GoldShopView,
        eUIType.WeaponShopView };
    /// <summary>
    /// Only the first panel, opened by InitUI, comes from this field; later switches index into
    /// _uiList, so both it and _index start on the first entry.
    /// </summary>
    private eUIType _selectUIType = eUIType.VehicleShopView;
    GameObject _selectLayer;
    //当前选择的一级ui下标
    private int _index = 0;

    protected override void InitUI()
    {
        InitToggle();
        OpenSelectUi();
    }

    protected override void InitEvent()
    {
        this.BtnArrowLeft.onClick.AddListener(this.OnBtnArrowLeft);
        this.BtnArrowRight.onClick.AddListener(this.OnBtnArrowRight);
    }

    #region 
    private void InitToggle()
    {
        for (int i = 0; i < this.toggleGroup.transform.childCount; i++)
        {
            var toggle = this.toggleGroup.transform.GetChild(i).GetComponent<Toggle>();
            // A C# for loop shares one variable across iterations, so each lambda gets its own
            // copy here; capturing i directly would hand every toggle the final count.
            int index = i;
            toggle.onValueChanged.AddListener(ret => OnToggleValueChange(index, ret));
        }
    }
    /// <summary>
    /// Turns on only the toggle at index and turns all others off; ret is not read. Each isOn
    /// change raises onValueChanged, but OnToggleValueChange returns early for all of them because
    /// the arrow handlers set _index first, so the panel is not rebuilt a second time.
    /// </summary>
    public void updateToggle(int index,bool ret)
    {
        for (int i = 0; i < this.toggleGroup.transform.childCount; i++)
        {
            this.toggleGroup.transform.GetChild(i).GetComponent<Toggle>().isOn = index== i?true:false;
        }
    }
    private void OnBtnArrowLeft()
    {
        _index--;
        // Example with five entries: pressing left at index 0 gives -1, which wraps to 4, the last
        // shop.
        if (_index<0)
        {
            _index = _uiList.Length-1;
        }
        ChangeShop(_index);
        updateToggle(_index, true);
    }

    private void OnBtnArrowRight()
    {
        _index++;
        // Pressing right at index 4 gives 5, which wraps back to 0.
        if (_index>=_uiList.Length)
        {
            _index = 0;
        }
        ChangeShop(_index);
        updateToggle(_index, true);
    }

    private void OpenSelectUi()
    {
        var str = Enum.GetName(typeof(eUIType), _selectUIType);
        var srcUI = AssetBundleMgr.LoadResUI<GameObject>(_selectUIType, str);
        _selectLayer = Instantiate(srcUI);
        _selectLayer.transform.SetParent(this.Content, false);
    }

    #endregion



    #region 切页逻辑
    /// <summary>
    /// The guards drop a toggle that is already the current page (including the echo from
    /// updateToggle), an index beyond _uiList when there are more toggles than shops, and the "off"
    /// event sent to the toggle being deselected. Only a newly turned-on toggle switches the page.
    /// </summary>
    public void OnToggleValueChange(int index, bool ret)
    {
        if (index == _index)
        {
            return;
        }
        if (index < 0 || index >= _uiList.Length)
        {
            return;
        }
        if (ret==false)
        {
            return;
        }
        _index = index;
        ChangeShop(index);
    }

    private void ChangeShop(int index)
    {
        if (_selectLayer != null)
        {
            // Destroying the old panel first keeps only one sub-shop instance under Content.
            Destroy(_selectLayer);
        }
        var UiType = _uiList[index];
        // The prefab is found by the enum member's name, so asset names must match eUIType names.
        var str = Enum.GetName(typeof(eUIType), UiType);
        var srcUI = AssetBundleMgr.LoadResUI<GameObject>(UiType, str);
        _selectLayer = Instantiate(srcUI);
        _selectLayer.transform.SetParent(this.Content, false);
    }

    #endregion
}
