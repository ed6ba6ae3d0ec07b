/*
 * Toggles tutorial tips held in GuideTips, one Transform per eGuideStep value, located by the
 * enum's integer value.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GuideView : LayerBase
{
    /// <summary>
    /// The array must reach the highest step value passed in; that value is used directly as the
    /// index.
    /// </summary>
    [SerializeField]
    private Transform[] GuideTips;     //对应的是枚举值描述的数量

    private eGuideStep _step;
    private Transform _target = null;

    /// <summary>
    /// 显示对应的UI并且播放对应的箭头动画
    /// </summary>
    /// <param name="eType"></param>
    public void ShowGuideTip(eGuideStep eType)
    {
        int type = (int)eType;     //枚举索引
        GuideTips[type].gameObject.SetActive(true);
    }

    /// <summary>
    /// 隐藏对应的UI
    /// </summary>
    /// <param name="eType"></param>
    public void HideGuideTip(eGuideStep eType)
    {
        int type = (int)eType;
        GuideTips[type].gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides every tip whose index is below the given step's index, but not that step's own tip.
    /// </summary>
    public void HideTip(eGuideStep eType)
    {
        int type = (int)eType;
        for (int i = 0; i < type; i++)
        {
            GuideTips[i].gameObject.SetActive(false);
        }
    }
}
