/*
 * Unlocks bridges by level and plays a camera tour of those unlocked for the first time. Start
 * hides bridges already recorded in save data, then records and queues the new ones, and
 * PlayBridgeAnimation walks the queue.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class FishBridges : MonoBehaviour
{
    [SerializeField]
    private FishBridge[] Bridges;

    private readonly Queue<FishBridge> _bridgeQueue = new Queue<FishBridge>();

    private void Start()
    {
        var level = Singleton<LevelMgr>.Instance.GetShowLevel();
        var sData = Singleton<StorageMgr>.Instance.sData;

        //判断有无解锁
        for (var i = 0; i < Bridges.Length; i++)
        {
            var bridge = Bridges[i];
            if (level < bridge.LimitLevel)
            {
                continue;
            }

            // Save data stores array indices, so reordering Bridges changes which bridge each
            // saved index refers to.
            if (sData.FishBridges.Contains(i)) //已经解锁过
            {
                bridge.HideBridge(null);
            }
            else //未解锁过
            {
                sData.FishBridges.Add(i);
                _bridgeQueue.Enqueue(bridge);
            }
        }

        //动画演示解锁点
        PlayBridgeAnimation();
    }

    private void PlayBridgeAnimation()
    {
        var camera = FishWorld.Instance.GetFishCamera();
        if (_bridgeQueue.Count == 0)
        {
            camera.SetDefaultFocus();
            return;
        }

        var bridge = _bridgeQueue.Dequeue();
        // Passing itself as the completion callback steps through the queue one bridge at a time;
        // once the queue is empty, the camera returns to its default focus.
        camera.ChangeFocusTransform(bridge, PlayBridgeAnimation);
    }
}
