/*
 * Builds the task list dialog. Every configured task is split into those at or after the saved
 * current task id and those before it. One cell is cloned per task, unfinished first and then
 * finished, each in dictionary order. A cell shows the first reward amount, the formatted task
 * text, a progress slider and count, and a button. The button's label and action depend on whether
 * the task is current and whether it is complete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskDialog : DialogBase
{
    [SerializeField] private Transform Content;

    [SerializeField] private Transform CellTask;

    protected override void InitUI()
    {
        // 滑动列表
        InitSVTask();
    }

    protected override void InitEvent()
    {
    }

    private void InitSVTask()
    {
        IEnumerator<KeyValuePair<int, AutoConfig.o_config_task>> em = Singleton<AutoConfig>.Instance.o_config_task_map.GetEnumerator();
        
        List<AutoConfig.o_config_task> doneTaskList = new List<AutoConfig.o_config_task>();
        List<AutoConfig.o_config_task> undoneTaskList = new List<AutoConfig.o_config_task>();
        while (em.MoveNext())
        {
            // For example, with TaskId 3, tasks 1 and 2 go to the done list, and tasks 3 and later
            // go to the undone list, which is rendered first.
            if (em.Current.Key >= Singleton<StorageMgr>.Instance.sData.TaskId) 
            {
                undoneTaskList.Add(em.Current.Value);
            }
            else
            {
                doneTaskList.Add(em.Current.Value);
            }
        }

        
        for (int i = 0; i < undoneTaskList.Count; i++)
        {
            AutoConfig.o_config_task task = undoneTaskList[i];
            RenderCell(task);
        }
        
        for (int i = 0; i < doneTaskList.Count; i++)
        {
            AutoConfig.o_config_task task = doneTaskList[i];
            RenderCell(task);
        }
    }

    // 渲染格子
    private void RenderCell(AutoConfig.o_config_task configTask)
    {
        // The hidden template cell is cloned and activated. SetParent with false keeps the clone's
        // local layout values rather than its world position.
        Transform parentTrans = Instantiate(CellTask);
        parentTrans.gameObject.SetActive(true);
        parentTrans.SetParent(Content, false);
        
        Text textGold = parentTrans.Find("TextGold").GetComponent<Text>();
        Text textTask = parentTrans.Find("TextTask").GetComponent<Text>();
        Slider sliderTask = parentTrans.Find("SliderTask").GetComponent<Slider>();
        Text textProgress = parentTrans.Find("TextProgress").GetComponent<Text>();
        Button btnDo = parentTrans.Find("BtnDo").GetComponent<Button>();
        Text  btnText = btnDo.GetComponentInChildren<Text>();

        // Only the first reward entry is shown.
        textGold.text = MathUtils.GetShowNum(configTask.reward[0]._itemNum);
        // targetNum stays 0 for a type not listed below. For Plant, the task text is left as the
        // template's when the shop id has no shop entry.
        int targetNum = 0;
        switch (configTask.type)
        {
            case AutoConfig.eTaskType.OpenBlockCount:
                targetNum = configTask.param[0];
                textTask.text = string.Format(configTask.content, targetNum);
                break;
            case AutoConfig.eTaskType.Gold:
                targetNum = configTask.param[0];
                textTask.text = string.Format(configTask.content, targetNum);
                break;
            case AutoConfig.eTaskType.Plant:
                targetNum = configTask.param[0];
                int shopId = configTask.param[1];
                AutoConfig.o_config_shop c;
                if (Singleton<AutoConfig>.Instance.o_config_shop_map.TryGetValue(shopId, out c))
                {
                    textTask.text = string.Format(configTask.content, targetNum, c.name);
                }
                break;
            case AutoConfig.eTaskType.Warehouse:
                targetNum = configTask.param[0];
                textTask.text = string.Format(configTask.content, targetNum);
                break;
            case AutoConfig.eTaskType.Farmer:
                targetNum = configTask.param[0];
                textTask.text = string.Format(configTask.content, targetNum);
                break;
        }

        StorageData data = Singleton<StorageMgr>.Instance.sData;
        
        // 已完成的任务
        if (data.TaskId == 0 || configTask.id < data.TaskId)
        {
            sliderTask.value = 1;
            textProgress.text = $"{targetNum}/{targetNum}";
            btnDo.onClick.RemoveAllListeners();
            btnDo.gameObject.SetActive(false);
            return;
        }
        
        // 当前任务
        float value = 0;
        // Only the current task shows saved progress; later tasks show 0.
        if (configTask.id == Singleton<StorageMgr>.Instance.sData.TaskId)
        {
            value = Singleton<StorageMgr>.Instance.sData.TaskParam;
        }
        // For example, a TaskParam of 3 against a target of 5 gives a slider value of 0.6 and the
        // text 3/5.
        sliderTask.value = value / targetNum;
        textProgress.text = $"{value}/{targetNum}";
        
        // Listeners are cleared before one is added, so each button ends up with a single handler.
        btnDo.onClick.RemoveAllListeners();
        if (configTask.id == Singleton<StorageMgr>.Instance.sData.TaskId)
        {
            // A completed current task closes the dialog and then claims the reward. An incomplete
            // one only closes, and tasks after the current one get a disabled button.
            if (Singleton<TaskMgr>.Instance.IsComplete())
            {
                btnText.text = "完成";
                btnDo.interactable = true;
                btnDo.onClick.AddListener(() =>
                {
                    Close();
                    Singleton<TaskMgr>.Instance.GetTaskReward();
                });
            }
            else
            {
                btnText.text = "前往";
                btnDo.interactable = true;
                btnDo.onClick.AddListener(() => { Close(); });
            }
        }
        else
        {
            btnText.text = "前往";
            btnDo.interactable = false;
            btnDo.onClick.AddListener(() => { Close(); });
        }
    }
}
