/*
 * Lists worker rows for the warehouses: one row per NPC slot of each opened warehouse, then of
 * each warehouse from GetUnAllWarehouse. Warehouses without a config entry are skipped. Each row
 * clones the CellTask template under Content and is filled by WokerItem.SetWorkerInfo.
 */
using UnityEngine;

public class WorkerDialog : DialogBase
{
    #region SerializeField
    [SerializeField]
    private Transform Content;
    [SerializeField]
    private WokerItem CellTask;
    #endregion

    protected override void InitUI()
    {
        InitSVTask();
    }

    protected override void InitEvent()
    {
    }

    private void InitSVTask()
    {
        var warehouseMap = Singleton<MoneyMgr>.Instance.GetOpenedWareHouse();
        foreach (var item in warehouseMap)
        {
            WarehouseInfo info = item.Value;
            AutoConfig.o_config_warehouse warehouseConfig;
            if (!Singleton<AutoConfig>.Instance.o_config_warehouse_map.TryGetValue(info._index, out warehouseConfig))
                continue;
            // The row count per warehouse comes from its config's npcInfo length, not from hired
            // farmers.
            int npcNum = warehouseConfig.npcInfo.Length;
            for (int i = 0; i < npcNum; i++)
            {
                RenderCell(info._index, i);
            }
        }
        var inactiveWareHouse = Singleton<MoneyMgr>.Instance.GetUnAllWarehouse();
        foreach (var item in inactiveWareHouse)
        {
            WarehouseInfo info = item.Value;
            AutoConfig.o_config_warehouse warehouseConfig;
            if (!Singleton<AutoConfig>.Instance.o_config_warehouse_map.TryGetValue(info._index, out warehouseConfig))
                continue;
            int npcNum = warehouseConfig.npcInfo.Length;
            for (int i = 0; i < npcNum; i++)
            {
                RenderCell(info._index, i);
            }
        }
    }

    private void RenderCell(int attachId, int index)
    {
        // Each clone is activated, so the template itself can stay hidden.
        GameObject go = Instantiate(CellTask.gameObject);
        go.SetActive(true);
        go.transform.SetParent(Content, false);
        WokerItem item = go.GetComponent<WokerItem>();
        // A clone without WokerItem stays in the list unfilled.
        if(item != null)
            item.SetWorkerInfo(attachId, index);
    }

}
