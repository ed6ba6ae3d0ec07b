/*
 * Fills a scroll list with one cell per warehouse, opened ones first and unopened ones after, each
 * cloned from a template cell. The reward button plays a rewarded video. Once the video completes,
 * it collects every warehouse's resources, reports the ad reward and closes the dialog.
 */
using System.Collections.Generic;
using Farm.NetRequest;
using UnityEngine;
using UnityEngine.UI;

public class WarehouseDialog : DialogBase
{
    [SerializeField] private Transform Content;
    [SerializeField] private WareHouseItem CellTask;
    [SerializeField] private Button BtnReward;

    protected override void InitUI()
    {
        InitSVTask();
    }

    protected override void InitEvent()
    {
        BtnReward.onClick.AddListener(OnBtnReward);
    }

    void OnBtnReward()
    {
        Dictionary<string, object> kv = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("仓库广告一键领取", kv);

        // OnReward is passed as the completion callback, so resources are granted only after the
        // video finishes.
        Singleton<ADMgr>.Instance.ShowVideoSimplicity(OnReward);
    }

    void OnReward()
    {
        Singleton<MoneyMgr>.Instance.GetAllWarehouseResource();
        StartCoroutine(GameNetMgr.SendADReward(7, "", 1018, 102, 0, 0, ""));
        Close(null);
    }

    private void InitSVTask()
    {
        var opendWarehouse = Singleton<MoneyMgr>.Instance.GetOpenedWareHouse();
        var openeMapEnumerator = opendWarehouse.GetEnumerator();
        while (openeMapEnumerator.MoveNext())
        {
            WarehouseInfo warehouse = openeMapEnumerator.Current.Value;
            RenderCell(warehouse);
        }

        var unOpendChuangHouse = Singleton<MoneyMgr>.Instance.GetUnAllWarehouse();
        var unOpendChuangHouseEMumerator = unOpendChuangHouse.GetEnumerator();
        while (unOpendChuangHouseEMumerator.MoveNext())
        {
            WarehouseInfo warehouse = unOpendChuangHouseEMumerator.Current.Value;
            RenderCell(warehouse);
        }
    }

    private void RenderCell(WarehouseInfo warehouse)
    {
        GameObject obj = Instantiate(CellTask.gameObject);
        obj.SetActive(true);
        // Passing false keeps the cell's local layout values instead of preserving its world
        // position under the new parent.
        obj.transform.SetParent(Content, false);
        WareHouseItem item = obj.GetComponent<WareHouseItem>();
        if (item != null)
        {
            item.SetWarehouseInfo(warehouse);
        }
    }
}
