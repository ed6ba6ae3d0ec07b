/*
 * Types `content` into the attached Text over `time` seconds with a DOTween tween. It then fires
 * AutoTextPlayEnd with `index` on the next frame, and nothing happens without a Text.
 */
using DG.Tweening;
using MEvent;
using UnityEngine;
using UnityEngine.UI;

public class AutoText : MonoBehaviour
{
    private Text text;
    public string content;
    public int index;
    public int time;

    private void Start()
    {
        text = GetComponent<Text>();
        if (text != null)
        {
            text.DOText(content, time).OnComplete(OnComplete);
        }
    }

    private void OnComplete()
    {
        Singleton<EventSystem>.Instance.FireNextFrame(eEventType.AutoTextPlayEnd, index);
    }
}
