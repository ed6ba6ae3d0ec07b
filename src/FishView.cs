/*
 * Heads-up display for the fishing scene. On open it fills the gold, diamond and level text from
 * stored data and empties the capacity bar, then keeps them current through event-system
 * callbacks. The gold and diamond handlers ignore their event arguments and reread totals from
 * MoneyMgr. Capacity updates arrive either as FishCapacityChange events or through SetMaxCapacity;
 * both land in OnFishCapacityChange, which also asks the scene's fishing boat for the cargo price.
 * Bindings made in InitEvent are released in OnClose, which also switches to the loading view and
 * kills every running DOTween tween.
 */
using MEvent;
using UnityEngine;
using UnityEngine.UI;

public class FishView : LayerBase
{
    [SerializeField] private Text TextGold;
    [SerializeField] private Text TextDiamond;
    [SerializeField] private Slider SliderCapacity;
    [SerializeField] private Text TextCapacity;
    [SerializeField] private Button BtnBoat;
    [SerializeField] private Text TextPrice;
    [SerializeField] private Text TextLevel;
    private EventObject _addDiamondEO;
    private EventObject _consumeDiamondEO;
    private EventObject _addGoldEO;
    private EventObject _consumeGoldEO;
    private EventObject _fishCapacityChangeEO;
    
    protected override void InitUI()
    {
        TextGold.text = MathUtils.GetShowNum(Singleton<StorageMgr>.Instance.sData.GoldNum);

        TextDiamond.text = MathUtils.GetShowNum(Singleton<StorageMgr>.Instance.sData.DiamondNum);
        
        // The bar starts empty; the real fill arrives when the boat fires its first
        // FishCapacityChange from its Start.
        SliderCapacity.value = 0;
        UpdateLevelInfo();
    }

    protected override void InitEvent()
    {
        BtnBoat.onClick.AddListener(OnBtnBoat);
        
        // Each EventObject returned by Bind is kept so OnClose can unbind exactly these handlers.
        EventSystem instance = Singleton<EventSystem>.Instance;
        _addDiamondEO = instance.Bind(eEventType.AddDiamond, OnAddDiamond);
        _consumeDiamondEO = instance.Bind(eEventType.ConsumeDiamond, OnConsumeDiamond);
        _addGoldEO = instance.Bind(eEventType.AddGold, OnAddGold);
        _consumeGoldEO = instance.Bind(eEventType.ConsumeGold, OnConsumeGold);
        _fishCapacityChangeEO = instance.Bind(eEventType.FishCapacityChange, OnFishCapacityChange);
    }

    protected override void OnClose()
    {
        EventSystem instance = Singleton<EventSystem>.Instance;
        instance.UnBind(_addDiamondEO);
        instance.UnBind(_consumeDiamondEO);
        instance.UnBind(_addGoldEO);
        instance.UnBind(_consumeGoldEO);
        instance.UnBind(_fishCapacityChangeEO);
        Singleton<UIManager>.Instance.CloseUpperLayer();
        Singleton<UIManager>.Instance.CloseLowLayer();
        Singleton<UIManager>.Instance.ShowLayer<LoadingView>(eUIType.LoadingView, null);
        // KillAll stops every active tween, including the boat's looping sway and any AutoText
        // typing still running.
        DG.Tweening.DOTween.KillAll();
    }

    private void OnBtnBoat()
    {
        Singleton<UIManager>.Instance.ShowLayer<BoatDialog>(eUIType.BoatDialog, null);
    }

    private void OnFishCapacityChange(params object[] args)
    {
        // args[0] is the current load and args[1] the maximum; with 6 of 15 the bar shows 0.4 and
        // the text reads 船舱容量:6/15.
        int current = (int) args[0];
        int max = (int)args[1];
        SliderCapacity.value = current * 1.0f / max;
        TextCapacity.text = $"船舱容量:{current}/{max}";
        // The displayed price is the summed price of harvested fish, so FishWorld must already
        // hold the created boat when this runs.
        int allPrice = FishWorld.Instance.GetFishingBoat().GetComponent<FishingBoat>().GetAllPrice();
        TextPrice.text = allPrice.ToString();
        Image image = SliderCapacity.fillRect.GetComponent<Image>();
        // The fill sprite becomes slider3 once current reaches max, e.g. 15/15, and is slider2 at
        // any lower load.
        image.sprite = current < max
            ? AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslSlider, "slider2")
            : AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslSlider, "slider3");
    }

    private void OnAddDiamond(params object[] args)
    {
        float num = Singleton<MoneyMgr>.Instance.GetDiamond();
        TextDiamond.text = MathUtils.GetShowNum(num);
    }

    private void OnConsumeDiamond(params object[] args)
    {
        float num = Singleton<MoneyMgr>.Instance.GetDiamond();
        TextDiamond.text = MathUtils.GetShowNum(num);
    }
    
    private void OnAddGold(params object[] args)
    {
        float num = Singleton<MoneyMgr>.Instance.GetGold();
        TextGold.text = MathUtils.GetShowNum(num);
    }

    private void OnConsumeGold(params object[] args)
    {
        float num = Singleton<MoneyMgr>.Instance.GetGold();
        TextGold.text = MathUtils.GetShowNum(num);
    }

    /// <summary>
    /// Shows the hold's fill and cargo value against the new maximum.
    /// </summary>
    public void SetMaxCapacity(int num)
    {
        // Passes the stored load as args[0] and the new maximum as args[1], the same order the
        // capacity event uses.
        OnFishCapacityChange(Singleton<FishMgr>.Instance.GetCapacity(), num);
    }

    private void UpdateLevelInfo()
    {
        int showLevel = Singleton<LevelMgr>.Instance.GetShowLevel();
        TextLevel.text = $"等级:{showLevel}";
    }
}
