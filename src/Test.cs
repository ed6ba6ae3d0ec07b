/*
 * Debug helper that calls MoneyMgr.AddWarehouseItemInfo three times with fixed arguments, varying
 * only the second value.
 */
using MEvent;
using UnityEngine;

public class Test : MonoBehaviour
{
   public void Test1()
   {
       Singleton<MoneyMgr>.Instance.AddWarehouseItemInfo(384, 10001, 100);
       Singleton<MoneyMgr>.Instance.AddWarehouseItemInfo(384, 10002, 100);
       Singleton<MoneyMgr>.Instance.AddWarehouseItemInfo(384, 10003, 100);
   }
}
