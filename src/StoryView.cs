/*
 * Plays the background story as a slideshow. Dialogues are shown one at a time from index 0. Each
 * AutoTextPlayEnd event names the next step, which is swapped in after a one-second timer; step 11
 * ends the story. Both skipping and the natural end close the view, and OnDestroy then fires
 * StoryViewPlayEnd so GuideMgr starts the guide, and sets the STORYPLAYEND flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEvent;

public class StoryView : LayerBase
{
    [SerializeField]
    private Transform[] Dialogues;      //对应为每一次播放的图片
    [SerializeField]
    private Button BtnCommonClosed;     //关闭按钮

    /// <summary>
    /// Index of the dialogue currently shown, starting at 0.
    /// </summary>
    private int currentStep = 0;        //背景故事当前在播放的位置
    private EventObject _AutoPlayEndEO = null;      //自动播放结束事件

    protected override void InitUI()
    {
        Dialogues[currentStep].gameObject.SetActive(true);
    }

    protected override void InitEvent()
    {
        var eventSystem = Singleton<EventSystem>.Instance;
        // Event arguments carry the next step's index; the handle is released in OnDestroy.
        _AutoPlayEndEO = eventSystem.Bind(eEventType.AutoTextPlayEnd, OnNextStep);
        BtnCommonClosed.onClick.AddListener(OnJumpOver);
    }

    /// <summary>
    /// 跳过
    /// </summary>
    private void OnJumpOver()
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("故事背景跳过", dic);
        Close();
    }

    /// <summary>
    /// 触发下一个事件 带参数
    /// </summary>
    /// <param name="args"></param>
    private void OnNextStep(params System.Object[] args)
    {
        PlayDialog((int)args[0]);      //播放下一步
    }

    /// <summary>
    /// 背景剧情播放完成后，需要触发开始教程
    /// </summary>
    protected override void OnDestroy()
    {
        // Runs for both skip and natural end, so skipping also marks the story as played and
        // starts the guide on the next frame.
        base.OnDestroy();
        //第一次播放完成后触发
        Singleton<EventSystem>.Instance.FireNextFrame(eEventType.StoryViewPlayEnd);
        PlayerPrefs.SetInt(StorageMgr.STORYPLAYEND, 1);            //剧情语音播放完成
        Singleton<TimerManager>.Instance.Kill(eTimerName.StoryViewTime, this);
        Singleton<EventSystem>.Instance.UnBind(_AutoPlayEndEO);
    }


    /// <summary>
    /// 播放
    /// </summary>
    private void PlayDialog(int nextStep)
    {
        var timerValue = TimeUtils.GetTimerDelay(1f);
        // Killing the pending timer first means only the latest event's switch takes effect.
        Singleton<TimerManager>.Instance.Kill(eTimerName.StoryViewTime, this);
        // One run after a one-second delay. It hides the current dialogue, then shows the one the
        // event named.
        Singleton<TimerManager>.Instance.Launch(eTimerName.StoryViewTime, timerValue, 1, 1, this, param =>
        {
            Dialogues[currentStep].gameObject.SetActive(false);     //隐藏显示
            currentStep = nextStep;      //切换到下一个步骤ID
            // 11 is treated as the final step: the current dialogue is hidden and the view closes,
            // without showing another dialogue.
            if (currentStep == 11)      //最后一段剧情语音播放完成
            {
                {
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    TalkingDataSDK.OnEvent("故事背景播放完成", dic);
                }
                //处理结束逻辑，切换到教程章节
                Singleton<EventSystem>.Instance.FireNextFrame(eEventType.AutoTextPlayEnd);
                Close();
            }
            else
                Dialogues[currentStep].gameObject.SetActive(true);
        });
    }
}
