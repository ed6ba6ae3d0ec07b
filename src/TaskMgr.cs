/*
 * Tracks progress on the single current task, which is kept in save data as TaskId, TaskParam and
 * TaskComplete and checked against the task config table. OnStart binds the event handlers. Each
 * handler acts only after the first-completion check passes, the current task exists and its type
 * matches. It then updates TaskParam and, when that value reaches param[0], marks the task
 * complete, fires TaskComplete and queues TaskUpdate for the next frame. GetTaskReward pays the
 * first reward, moves to nextTaskId and announces the change. A TaskId with no config entry means
 * the chain is finished.
 */
using UnityEngine;

public class TaskMgr : Singleton<TaskMgr>
{
    public void OnStart()
    {
        MEvent.EventSystem em = Singleton<MEvent.EventSystem>.Instance;
        // Each event feeds one task type's progress; the guide event only seeds the open block
        // count.
        em.Bind(eEventType.GuideComplete, OnGuideComplete);
        em.Bind(eEventType.AddBlockComplete, OnAddBlockComplete);
        em.Bind(eEventType.AddGold, OnAddGold);
        em.Bind(eEventType.ItemChange, OnItemChange);
        em.Bind(eEventType.CreateWarehouse, OnCreateWarehouse);
        em.Bind(eEventType.AddFarmer, OnAddFarmer);
    }
    
    public bool IsComplete()
    {
        return Singleton<StorageMgr>.Instance.sData.TaskComplete;    
    }
    
    public bool isAllTaskComplete()
    {
        int taskId = Singleton<StorageMgr>.Instance.sData.TaskId;
        // This is true when the stored id has no config entry, which is the state RefreshTask
        // leaves after the last task.
        return !Singleton<AutoConfig>.Instance.o_config_task_map.TryGetValue(taskId, out var task);
    }

    public string GetTaskContent(int taskId)
    {
        // An unknown id returns this initial empty value. For Plant, the value also stays empty
        // when its shop id has no shop entry.
        string v = "";
        if (!Singleton<AutoConfig>.Instance.o_config_task_map.TryGetValue(taskId, out var task))
        {
            return v;
        }

        int targetNum = 0;
        // param[0] is the target for every type and fills {0}. Plant also uses param[1] as a shop
        // id whose name fills {1}.
        switch (task.type)
        {
            case AutoConfig.eTaskType.OpenBlockCount:
                targetNum = task.param[0];
                v = string.Format(task.content, targetNum);
                break;
            case AutoConfig.eTaskType.Gold:
                targetNum = task.param[0];
                v = string.Format(task.content, targetNum);
                break;
            case AutoConfig.eTaskType.Plant:
                targetNum = task.param[0];
                int shopId = task.param[1];
                AutoConfig.o_config_shop c;
                if (Singleton<AutoConfig>.Instance.o_config_shop_map.TryGetValue(shopId, out c))
                {
                    v = string.Format(task.content, targetNum, c.name);
                }
                break;
            case AutoConfig.eTaskType.Warehouse:
                targetNum = task.param[0];
                v = string.Format(task.content, targetNum);
                break;
            case AutoConfig.eTaskType.Farmer:
                targetNum = task.param[0];
                v = string.Format(task.content, targetNum);
                break;
        }

        return v;
    }

    /// <summary>
    /// 检查任务开启了
    /// </summary>
    public bool CheckTaskOpen()
    {
        // No progress is counted until StorageMgr reports the first completion.
        return Singleton<StorageMgr>.Instance.isFirstComplete();
    }

    public void GetTaskReward()
    {
        if (!Singleton<AutoConfig>.Instance.o_config_task_map.TryGetValue(Singleton<StorageMgr>.Instance.sData.TaskId, out var task))
        {
            return;
        }

        // Only the first reward entry's amount is paid, as gold, through a dialog raised on the
        // next frame. RefreshTask runs before TaskUpdate, so listeners already see the next task.
        int num = task.reward[0]._itemNum;
        Singleton<MEvent.EventSystem>.Instance.FireNextFrame(eEventType.ShowRewardDialog,
            eCommonRewardType.Gold, "gold0", num, RewardShowIntersAd.ShowIntersAd);
        Singleton<TaskMgr>.Instance.RefreshTask();
        Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.TaskUpdate);
    }
    
    private void OnGuideComplete(params object[] args)
    {
        int count = Singleton<WorldMgr>.Instance.GetOpenBlockCount();
        // Seeds progress with the current open block count, whatever the current task type is.
        Singleton<StorageMgr>.Instance.sData.TaskParam = count;
    }

    /// <summary>
    /// 下一个任务，进度重置为0
    /// </summary>
    private void RefreshTask()
    {
        StorageData data = Singleton<StorageMgr>.Instance.sData;
        if (!Singleton<AutoConfig>.Instance.o_config_task_map.TryGetValue(data.TaskId, out var task))
        {
            return;
        }

        // 任务列表读取完毕
        if (!Singleton<AutoConfig>.Instance.o_config_task_map.TryGetValue(task.nextTaskId, out var nextTask))
        {
            data.TaskId = task.nextTaskId;
            data.TaskComplete = false;
            return;
        }
        
        
        data.TaskId = task.nextTaskId;
        data.TaskComplete = false;
        switch (nextTask.type)
        {
            // Block-count tasks start from the current count and can be complete at once. For
            // example, 12 open blocks against a target of 10 sets TaskComplete here without firing
            // TaskComplete.
            case AutoConfig.eTaskType.OpenBlockCount:
                data.TaskParam = Singleton<WorldMgr>.Instance.GetOpenBlockCount();
                if (data.TaskParam >= nextTask.param[0])
                {
                    data.TaskComplete = true;
                }
                break;
            case AutoConfig.eTaskType.Gold:
                // The other types start at 0 and count only events that arrive after the switch.
                data.TaskParam = 0;
                break;
            case AutoConfig.eTaskType.Plant:
                // 初始化数据为0
                data.TaskParam = 0;
                break;
            case AutoConfig.eTaskType.Warehouse:
                data.TaskParam = 0;
                break;
            case AutoConfig.eTaskType.Farmer:
                data.TaskParam = 0;
                break;
            default:
                break;
        }
    }

    private void OnAddBlockComplete(params object[] args)
    {
        if (!CheckTaskOpen()) return;
        if (!Singleton<AutoConfig>.Instance.o_config_task_map.TryGetValue(Singleton<StorageMgr>.Instance.sData.TaskId, out var task))
        {
            return;
        }

        if (task.type != AutoConfig.eTaskType.OpenBlockCount)
        {
            return;
        }
        
        StorageData data = Singleton<StorageMgr>.Instance.sData;
        // Progress is replaced by the world's total rather than incremented.
        data.TaskParam = Singleton<WorldMgr>.Instance.GetOpenBlockCount();
        // Every qualifying event fires TaskComplete again while progress stays at or above the
        // target, not only the first one.
        if (task.param[0] <= data.TaskParam)
        {
            data.TaskComplete = true;
            Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.TaskComplete);
        }

        // FireNextFrame defers the UI refresh to the next frame, while the completion event above
        // fires immediately.
        Singleton<MEvent.EventSystem>.Instance.FireNextFrame(eEventType.TaskUpdate);
    }

    private void OnAddGold(params object[] args)
    {
        if (!CheckTaskOpen()) return;
        if (!Singleton<AutoConfig>.Instance.o_config_task_map.TryGetValue(Singleton<StorageMgr>.Instance.sData.TaskId, out var task))
        {
            return;
        }

        if (task.type != AutoConfig.eTaskType.Gold)
        {
            return;
        }
        
        // args[0] must be a boxed float; unboxing any other type throws InvalidCastException.
        float gold = (float)args[0];
        StorageData data = Singleton<StorageMgr>.Instance.sData;
        // Gold accumulates: with a target of 100, gains of 60 and 60 give 120 and complete on the
        // second gain.
        data.TaskParam += gold;
        
        if (task.param[0] <= data.TaskParam)
        {
            data.TaskComplete = true;
            Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.TaskComplete);
        }
        
        Singleton<MEvent.EventSystem>.Instance.FireNextFrame(eEventType.TaskUpdate);
    }

    private void OnItemChange(params object[] args)
    {
        if (!CheckTaskOpen()) return;
        if (!Singleton<AutoConfig>.Instance.o_config_task_map.TryGetValue(Singleton<StorageMgr>.Instance.sData.TaskId, out var task))
        {
            return;
        }

        if (task.type != AutoConfig.eTaskType.Plant)
        {
            return;
        }

        int shopId = (int)args[0];
        // Only changes for the shop id in param[1] count; args[1] is the amount added, e.g. +3
        // toward a target of 10.
        if (task.param[1] != shopId)
        {
            return;
        }

        int num = (int)args[1];
        StorageData data = Singleton<StorageMgr>.Instance.sData;
        data.TaskParam += num;
        
        if (task.param[0] <= data.TaskParam)
        {
            data.TaskComplete = true;
            Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.TaskComplete);
        }
        Singleton<MEvent.EventSystem>.Instance.FireNextFrame(eEventType.TaskUpdate);
    }

    private void OnCreateWarehouse(params object[] args)
    {
        if (!CheckTaskOpen()) return;
        if (!Singleton<AutoConfig>.Instance.o_config_task_map.TryGetValue(Singleton<StorageMgr>.Instance.sData.TaskId, out var task))
        {
            return;
        }

        if (task.type != AutoConfig.eTaskType.Warehouse)
        {
            return;
        }
        
        int num = (int)args[0];
        StorageData data = Singleton<StorageMgr>.Instance.sData;
        // Warehouse progress takes args[0] as an absolute count rather than adding it.
        data.TaskParam = num;

        if (task.param[0] <= data.TaskParam)
        {
            data.TaskComplete = true;
            Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.TaskComplete);
        }
        Singleton<MEvent.EventSystem>.Instance.FireNextFrame(eEventType.TaskUpdate);
    }

    private void OnAddFarmer(params object[] args)
    {
        if (!CheckTaskOpen()) return;
        if (!Singleton<AutoConfig>.Instance.o_config_task_map.TryGetValue(Singleton<StorageMgr>.Instance.sData.TaskId, out var task))
        {
            return;
        }

        if (task.type != AutoConfig.eTaskType.Farmer)
        {
            return;
        }

        int num = (int)args[0];
        StorageData data = Singleton<StorageMgr>.Instance.sData;
        // Farmer progress likewise takes args[0] as an absolute count.
        data.TaskParam = num;
        
        if (task.param[0] <= data.TaskParam)
        {
            data.TaskComplete = true;
            Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.TaskComplete);
        }
        Singleton<MEvent.EventSystem>.Instance.FireNextFrame(eEventType.TaskUpdate);
    }
}
