/*
 * Shows a generic reward icon and count over a spinning light. SetRewardType loads the icon from
 * the shop view that matches the reward type and stores the count. When the dialog is destroyed,
 * the tween stops and, for gold only, coin objects are spawned. The gold payout effect therefore
 * happens when the dialog goes away, not when it appears.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CommonRewardDialog : DialogBase
{
    [SerializeField]
    private Image ImgLight;
    [SerializeField]
    private Image ImgItem;
    [SerializeField]
    private Text TextNum;

    Tweener _tweenLight;

    private eCommonRewardType _rewardType;
    private Vector3 _position = new Vector3(0f, 0f, 0f);
    private int _gold;

    protected override void InitUI()
    {
        _tweenLight = ImgLight.transform.DOLocalRotate(new Vector3(0f, 0f, 360f), 20.0f, RotateMode.LocalAxisAdd)
         .SetEase(Ease.Linear).SetLoops(-1);
    }

    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        _tweenLight.Kill();

        // Spawning coins here ties the gold effect to the dialog's destruction, whatever triggers
        // it.
        OnShowAni();
    }

    /// <summary>
    /// Creates ten coin objects, each given _gold / 10 by integer division, so 100 gives ten coins
    /// of 10. It stops at once if the ItemIcon pool cannot be found.
    /// </summary>
    protected void OnShowAni()
    {
        if(_rewardType == eCommonRewardType.Gold)
        {
            var count = 10;
            var num = Mathf.FloorToInt(_gold / count);
            for (int i = 1; i <= count; i++)
            {
                if (!Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.ItemIcon, out var pool)) { return; }

                Singleton<MoneyMgr>.Instance.CreateAdCoinObj(num);
            }
        }
    }

    /// <summary>
    /// num is stored in _gold for every type, but only Gold uses it. If a sprite fails to load, the
    /// prefab's sprite stays and SetNativeSize still resizes to it.
    /// </summary>
    public void SetRewardType(eCommonRewardType type, string rewardName, int num)
    {
        _gold = num;
        _rewardType = type;
        switch (type)
        {
            case eCommonRewardType.Gold:
                var gold = AssetBundleMgr.LoadResUI<Sprite>(eUIType.GoldShopView, rewardName);
                if (gold != null)
                {
                    ImgItem.sprite = gold;
                }
                break;
            case eCommonRewardType.Diamond:
                var diamond = AssetBundleMgr.LoadResUI<Sprite>(eUIType.DiamondShopView, rewardName);
                if (diamond != null)
                {
                    ImgItem.sprite = diamond;
                }
                break;
            case eCommonRewardType.Vehicle:
                var vehicle = AssetBundleMgr.LoadResUI<Sprite>(eUIType.VehicleShopView, rewardName);
                if (vehicle != null)
                {
                    ImgItem.sprite = vehicle;
                }
                break;
            case eCommonRewardType.Skin:
                var skin = AssetBundleMgr.LoadResUI<Sprite>(eUIType.SkinShopView, rewardName);
                if (skin != null)
                {
                    ImgItem.sprite = skin;
                }
                break;
            case eCommonRewardType.Weapon:
                var weapon = AssetBundleMgr.LoadResUI<Sprite>(eUIType.WeaponShopView, rewardName);
                if (weapon != null)
                {
                    ImgItem.sprite = weapon;
                }
                break;
        }
        ImgItem.SetNativeSize();
        TextNum.text = string.Format("X{0}", num);
    }

   
}
