/*
 * Types content into the attached Text over time seconds with a DOTween typewriter, then on the
 * next frame fires GuideTextPlayEnd carrying index, which GuideMgr reads as the step just shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MEvent;

/// <summary>
/// 新手引导自动播报类
/// 1、开启的时候自动显示
/// 2、道具全部显示完成后自动打开对话框，并且开始延时隐藏
/// 3、只播放1次，show后会先判断是否是第一次进入游戏
/// </summary>
public class GuideText : MonoBehaviour
{
    private Text text;
    public string content;
    public int index;
    public int time = 0;

    private void Start()
    {
        text = GetComponent<Text>();
        // Without a Text component no tween runs and the event is never fired.
        if (text != null)
        {
            //启动打印计时器
            text.DOText(content, time).OnComplete(OnComplete);
        }
    }

    private void OnComplete()
    {
        Singleton<EventSystem>.Instance.FireNextFrame(eEventType.GuideTextPlayEnd, index);   //触发开始播放下一个新手引导对话
    }
}
