/*
 * Announces a newly unlocked feature with an icon and a label over a spinning light. SetFeature
 * records the type and fills in the icon and text. The GetNewFeature event carrying that type
 * fires only when the dialog is destroyed, so listeners react on close rather than on show.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using MEvent;

public class NewFeatureDialog : DialogBase
{
    [SerializeField]
    private Image ImgLight;
    [SerializeField]
    private Text TextNum;
    [SerializeField]
    private Image ImgItem;
    [SerializeField]
    private Image ImageAdGuide;

    Tweener _tweenLight;
    private NewFeatureType eCurrentType;
    private Vector3 _position = new Vector3(0f, 0f, 0f);

    protected override void InitUI()
    {
        _tweenLight = ImgLight.transform.DOLocalRotate(new Vector3(0f, 0f, 360f), 20.0f, RotateMode.LocalAxisAdd)
         .SetEase(Ease.Linear).SetLoops(-1);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        _tweenLight.Kill();
        //新功能解锁
        Singleton<EventSystem>.Instance.Fire(eEventType.GetNewFeature, eCurrentType);
    }

    /// <summary>
    /// Warehouse and Worker are the only types handled here. Any other type keeps the prefab's icon
    /// and text but is still reported when the dialog is destroyed.
    /// </summary>
    public void SetFeature(NewFeatureType type)
    {
        eCurrentType = type;
        switch (type)
        {
            case NewFeatureType.Warehouse:
                var warehouse = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslOther, "warehouse");
                if (warehouse != null)
                {
                    ImgItem.sprite = warehouse;
                    ImgItem.SetNativeSize();
                }
                TextNum.text = "仓库";
                break;
            case NewFeatureType.Worker:
                var worker = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslOther, "worker");
                if (worker != null)
                {
                    ImgItem.sprite = worker;
                    ImgItem.SetNativeSize();
                }
                // Only the worker feature shows the ad guide image.
                ImageAdGuide.gameObject.SetActive(true);
                TextNum.text = "工人";
                break;
        }
    }
}
