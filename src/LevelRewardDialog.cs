/*
 * Shows the player's display level as "LV:n" over a spinning light. Destroying the dialog stops
 * the spin and shows an interstitial ad.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class LevelRewardDialog : DialogBase
{
    [SerializeField]
    private Image ImgLight;
    [SerializeField]
    private Text TextNum;

    Tweener _tweenLight;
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
        Singleton<InterstitialPlugin>.Instance.showInterstitialAd();
    }

    public void SetReward()
    {
        TextNum.text = string.Format("LV:{0}", Singleton<LevelMgr>.Instance.GetShowLevel());
    }
}
