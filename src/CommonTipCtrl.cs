/*
 * Queues pooled tips and releases them one at a time so they don't stack. ShowTip rents a tip and
 * hides it; OnUpdate, called repeatedly by its owner, shows the next one every 40 calls.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CommonTipCtrl : Singleton<CommonTipCtrl>
{
    private readonly Queue<CommonTip> _tipQueue = new Queue<CommonTip>();

    private readonly int UpdateDelayCount = 40;

    private int _updateDelay = 0;
    public void OnUpdate()
    {
        if(_tipQueue.Count == 0)
        {
            return;
        }

        // The counter only advances while tips are waiting and resets after each release, so three
        // tips queued together appear on the 40th, 80th and 120th calls.
        if (++_updateDelay < UpdateDelayCount)
        {
            return;
        }
        _updateDelay = 0;
        var tip = _tipQueue.Dequeue();
        if (tip != null)
        {
            tip.gameObject.SetActive(true);
            Singleton<UIManager>.Instance. AddUpperLayer(tip.transform, new Vector3(Screen.width / 2, Screen.height / 2, 0));
            tip.PlayAni();
        }
    }

    public void ShowTip(string str)
    {
        // Nothing is queued if the pool or a rented tip is unavailable. A queued tip stays
        // inactive until OnUpdate dequeues it.
        if (!Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.CommonTip, out var pool)) { return; }

        var obj = pool.RentObject<CommonTip>();
        if (obj == null)
        {
            return;
        }
        obj.SetContent(str);
        obj.gameObject.SetActive(false);
        _tipQueue.Enqueue(obj);
    }
}
