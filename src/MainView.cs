/*
 * Drives the farm's main HUD: it copies gold, diamond, level, task, inventory and cooldown state
 * into on-screen widgets and turns button taps into calls on game singletons. InitUI fills the
 * widgets from saved data, InitEvent binds a handler per game event and wires the buttons, and
 * OnDestroy unbinds those same handles and kills the named timers this view launched. Most feature
 * buttons unlock by comparing WorldMgr's open-block count with fixed thresholds, both when the
 * world loads and as each new block opens. The plant action buttons hang on the shared
 * _btnPlantShow flag, which several handlers set before calling UpdateBtnPlantState. Cooldowns run
 * on TimerManager tick callbacks, and panels slide or scale with DOTween tweens.
 */
using Farm.NetRequest;
using System;
using System.Collections.Generic;
using MEvent;
using DG.Tweening;
using static AutoConfig;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Main HUD layer; its handlers stay live between InitEvent and OnDestroy.
/// </summary>
public class MainView : LayerBase
{
    /// <summary>
    /// One PlantInfo widget per block id, created on a block's first stage change and then reused
    /// by hiding and re-showing it.
    /// </summary>
    private Dictionary<int, PlantInfo> _plantInfoMap = new Dictionary<int, PlantInfo>();
    /// <summary>
    /// Block indices the player is standing on now; OnPlayerExitPlantBlock treats an empty list as
    /// the player having left every plant block.
    /// </summary>
    private readonly List<int> _stayPlantIdList = new List<int>();
    /// <summary>
    /// Item id to its row in the fruit shop list; CreateFruitItemRender is the only place rows are
    /// added, and each caller checks this map first because Dictionary.Add throws on a duplicate
    /// id.
    /// </summary>
    private readonly Dictionary<int, Transform> _fruitItemRenderMap = new Dictionary<int, Transform>();

    /// <summary>
    /// When both plant buttons show, the enhance button sits left of centre and the plain one
    /// right, both 250 below; a lone button is centred at (0, -250) instead.
    /// </summary>
    private readonly Vector3 _plantEnhanceLocation = new Vector3(-100, -250, 0);
    private readonly Vector3 _plantLocation = new Vector3(100, -250, 0);
    
    //设置按钮开启地块
    private readonly int _openBtnSignIconBlock = 49;
    /// <summary>
    /// Target of the apple-tree button, set by ShowAppleBtn and read when that button is clicked.
    /// </summary>
    private int _appleBlockId = -1;
    private int _appleTreeId = -1;
    /// <summary>
    /// True while the fruit list is slid in; OnBtnFruit flips it at the start of each slide.
    /// </summary>
    private bool _svFruitShow = true;
    /// <summary>
    /// Open-block counts that unlock the magic gift and the piggy bank; the Update methods test
    /// with &gt;=, OnAddBlock tests with == so its one-off popups fire just once.
    /// </summary>
    private readonly int MagicGiftOpenBlock = 31;
    private readonly int PiggyBankOpenBlock = 33;
    /// <summary>
    /// Whether the task bar counts as expanded; ChangeTaskBg reads it to pick between showing and
    /// hiding.
    /// </summary>
    private bool _taskBgOpen = true;
    /// <summary>
    /// Unlock thresholds in open blocks: fish 10, map 28, shop 38; worker and warehouse share 6 and
    /// are checked only on world load, as the sign-in one at 49 also is in UpdateDailySign.
    /// </summary>
    private readonly int _openBtnFishIconBlock = 10;
    private readonly int _openBtnMapIconBlock = 28;
    private readonly int _openBtnShopIconBlock = 38;
    private readonly int _openBtnWorkerIconBlock = 6;
    private readonly int _openBtnWarehouseIconBlock = 6;
    #region 显示属性
    [SerializeField]
    private Text TextGold;                  //金币
    [SerializeField]
    private Text TextDiamond;               //钻石
    [SerializeField]
    private Button BtnMap;                  //地图按钮
    [SerializeField]
    private Button BtnSet;                  //设置按钮
    [SerializeField]
    private Button BtnMount;                //载具按钮
    [SerializeField]
    private Button BtnShop;                 //商店按钮
    [SerializeField]
    private Button BtnFruit;                //蔬菜店按钮
    [SerializeField]
    private Button BtnEnhance;              //强化按钮
    [SerializeField]
    private Text TextEnhanceTime;           //强化时间
    [SerializeField]
    private Button BtnPiggyBank;            //存钱罐按钮
    [SerializeField]
    private Text TextPiggyBankCD;           //存钱罐时间
    
    [SerializeField]
    private UIButtonEx BtnPlant;            //植物状态按钮
    [SerializeField]
    private Image ImgPlant;                 //植物状态
    [SerializeField]
    private UIButtonEx BtnPlantEnhance;     //植物强化状态按钮
    [SerializeField]
    private Image ImgPlantEnhance;          //植物强化状态
    [SerializeField]
    private Image ImgADGuide;               //广告引导
    [SerializeField] 
    private Transform SVFruit;              //蔬菜商店容器
    [SerializeField]
    private UIButtonEx BtnAppleTree;        //苹果树触发

    //蔬菜商店存储节点
    [SerializeField]
    private Transform Content;
    [SerializeField]
    private Transform ItemRender;
    [SerializeField]
    private Transform OtherRoot;

    [SerializeField]
    private Image ImgTip;                   //提示手势
    [SerializeField]
    private Animator FingerAtor;            //手指动画
    //魔法的礼物
    [SerializeField]
    private Button BtnMagicGift;            //魔法的礼物按钮
    [SerializeField]
    private Text TextGiftCD;                //魔法的礼物CD
    //任务
    [SerializeField]
    private Button BtnTask;
    [SerializeField]
    private Button BtnTaskBg;               //任务
    [SerializeField]
    private Text TextTask;                  //任务内容
    [SerializeField]
    private Text TextTaskInfo;              //任务完成度
    [SerializeField]
    private Text TextTaskComplete;          //完成
    //等级信息
    [SerializeField]
    private Text TextLevel;
    [SerializeField]
    private Slider SliderLevelProgress;
    [SerializeField]
    private Text TextLevelProgress;
    
    //钓鱼
    [SerializeField]
    private Button BtnFish;
    [SerializeField]
    private Image FishLevel;
    //魔法的礼物任务奖励
    [SerializeField]
    private Button BtnMagicTaskBg;         //任务
    [SerializeField]
    private Text BtnMagicTaskGold;         //任务
    [SerializeField]
    private Button BtnSign;                //签到
    [SerializeField]
    private Image TipSign;                 //签到提示小点
    [SerializeField]
    private Transform BtnMagicGiftTask;          
    [SerializeField]
    private Button BtnWorker;               
    [SerializeField]
    private Button BtnWarehouse;   
    [SerializeField]
    private Image Dynaic;
    [SerializeField]
    private Image Newer;
    #endregion

    [HideInInspector]
    public Transform ImgGold;

    #region 非成员变量
    /// <summary>
    /// Screen point of the touch in progress, zeroed when it ends.
    /// </summary>
    Vector2 _touchPoint = Vector2.zero;
    private bool _appleTreeState = false;
    #endregion
    #region 成员变量

    //控件拖动
    private float deltaTime = 0.0f;
    /// <summary>
    /// Whether the player's current spot should offer plant actions; UpdateBtnPlantState turns this
    /// plus guide and enhance state into button visibility.
    /// </summary>
    private bool _btnPlantShow;

    /// <summary>
    /// Handles returned by EventSystem.Bind, kept so OnDestroy can unbind each one; a new binding
    /// needs a matching UnBind there.
    /// </summary>
    private EventObject _addDiamondEO;
    private EventObject _consumeDiamondEO;
    private EventObject _addGoldEO;
    private EventObject _consumeGoldEO;
    private EventObject _plantChangeStageEO;
    private EventObject _plantChangeStageCompleteEO;
    private EventObject _itemChangeEO;
    private EventObject _sellAllItemEO;
    private EventObject _sellItemEO;
    private EventObject _playerEnterPlantBlockEO;
    private EventObject _playerExitPlantBlockEO;
    private EventObject _SelectVehicleEO;
    private EventObject _guideCompleteEO;
    private EventObject _addBlockEO;
    private EventObject _worldLoadedEO;
    private EventObject _taskUpdateEO;
    private EventObject _taskCompleteEO;
    private EventObject _refreshLevelEO;
    private EventObject _playerEnhanceOverEO;
    private EventObject _dailySignEO;
    private EventObject _PlayerBtnEnhanceClickEO;
    private EventObject _PlayerBtnEnhanceObtainEO;
    private EventObject _GetNewFeatureEO;

    /// <summary>
    /// Set while the fruit list slide tween runs, so taps during the 1-second move are ignored.
    /// </summary>
    private bool _svMoving;
    /// <summary>
    /// True from the start of a magic gift cooldown until its timer runs below zero; while set, the
    /// reward bubble and the reward ad tap both do nothing.
    /// </summary>
    private bool _magicGiftCdFlag;
    private int _magicGiftCd;
    private int _MagicTaskGoldNum;
    private bool _piggyBankCdFlag;
    private int _piggyBankCd;
    /// <summary>
    /// Guards the task bar expand tween so a second ShowTaskBg, or a HideTaskBg, cannot start while
    /// it runs.
    /// </summary>
    private bool _taskBgPlaying;
    /// <summary>
    /// True while the magic reward bubble is fully expanded, which stops ShowMagicTaskBg from
    /// starting a second cycle.
    /// </summary>
    private bool _taskMagicBgOpen;
    #endregion
    /// <summary>
    /// Fills currency labels from saved data, builds the fruit rows, decides the mount button, then
    /// starts the looping button effects and the finger hint.
    /// </summary>
    protected override void InitUI()
    {
        //金币
        var gold = Singleton<StorageMgr>.Instance.sData.GoldNum;
        TextGold.text = MathUtils.GetShowNum(gold);

        //钻石
        var diamond = Singleton<StorageMgr>.Instance.sData.DiamondNum;
        TextDiamond.text = MathUtils.GetShowNum(diamond);

        //蔬菜店
        FruitSVInit();
        // Init first creates a hidden row for every shop item, then Render shows only the ones the
        // backpack holds a positive count of.
        FruitSVRender();

        //载具按钮
        var state = Singleton<VehicleMgr>.Instance.HasVehicle() && Singleton<VehicleMgr>.Instance.HaseSelected();
        // The mount button needs both a vehicle owned and one selected; OnSelectVehicle reveals it
        // later.
        BtnMount.gameObject.SetActive(state);
        
        //领取任务倒计时栏
        HideTaskBg();
        // HideTaskBg above collapses the task bar only after its 10-second tween delay, so it
        // shows briefly on entry.
        InitBtnAnimation();
        // 手指指引
        FingerAtor.Play("FingerAnimation");
    }

    /// <summary>
    /// Binds every game event this view reacts to and attaches click handlers; this runs once, so
    /// listeners are not removed beforehand.
    /// </summary>
    protected override void InitEvent()
    {
        // Each Bind result is stored in a field so the same binding can be released in OnDestroy.
        EventSystem ms = Singleton<EventSystem>.Instance;
        _addDiamondEO = ms.Bind(eEventType.AddDiamond, OnAddDiamond);
        _consumeDiamondEO = ms.Bind(eEventType.ConsumeDiamond, OnConsumeDiamond);

        _addGoldEO = ms.Bind(eEventType.AddGold, OnAddGold);
        _consumeGoldEO = ms.Bind(eEventType.ConsumeGold, OnConsumeGold);


        _plantChangeStageEO = ms.Bind(eEventType.PlantChangeStage, OnPlantChangeStage);
        _plantChangeStageCompleteEO = ms.Bind(eEventType.PlantChangeStageComplete, OnPlantChangeStageComplete);

        _itemChangeEO = ms.Bind(eEventType.ItemChange, OnItemChange);
        _sellAllItemEO = ms.Bind(eEventType.SellAllItem, OnSellAllItem);
        _sellItemEO = ms.Bind(eEventType.SellItem, OnSellItem);

        _playerEnterPlantBlockEO = ms.Bind(eEventType.PlayerEnterPlantBlock, OnPlayerEnterPlantBlock);
        _playerExitPlantBlockEO = ms.Bind(eEventType.PlayerExitPlantBlock, OnPlayerExitPlantBlock);
        _SelectVehicleEO = ms.Bind(eEventType.SelectVehicle, OnSelectVehicle);

        _guideCompleteEO = ms.Bind(eEventType.GuideComplete, OnGuideComplete);
        _addBlockEO = ms.Bind(eEventType.AddBlock, OnAddBlock);
        _worldLoadedEO = ms.Bind(eEventType.WorldLoaded, OnWorldLoaded);

        _taskUpdateEO = ms.Bind(eEventType.TaskUpdate, OnTaskUpdate);
        _taskCompleteEO = ms.Bind(eEventType.TaskComplete, OnTaskComplete);

        _refreshLevelEO = ms.Bind(eEventType.RefreshLevel, OnRefreshLevel);
        _playerEnhanceOverEO = ms.Bind(eEventType.PlayerEnhanceOver, OnPlayerEnhanceOver);

        _dailySignEO = ms.Bind(eEventType.DailySign, onDailySign);

        _PlayerBtnEnhanceClickEO = ms.Bind(eEventType.PlayerBtnEnhanceClick, OnPlaterEnhanceStart);
        _PlayerBtnEnhanceObtainEO = ms.Bind(eEventType.PlayerBtnEnhanceObtain, OnPlayerEnhanceObtain);
        _GetNewFeatureEO = ms.Bind(eEventType.GetNewFeature, OnNewFeature);
        
        // UIButtonEx buttons expose OnClick while the standard Unity buttons below use onClick.
        BtnPlant.OnClick.AddListener(OnBtnPlantClick);
        BtnPlantEnhance.OnClick.AddListener(OnBtnPlantEnhanceClick);
        BtnAppleTree.OnClick.AddListener(OnBtnAppleTreeClick);
        BtnMount.onClick.AddListener(OnBtnMount);
        BtnShop.onClick.AddListener(OnBtnShop);
        BtnMap.onClick.AddListener(OnBtnMap);
        BtnSet.onClick.AddListener(OnBtnSet);
        BtnPiggyBank.onClick.AddListener(OnBtnPiggyBank);
        BtnEnhance.onClick.AddListener(OnBtnEnhance);

        BtnMagicGift.onClick.AddListener(OnBtnMagicGift);
        BtnMagicTaskBg.onClick.AddListener(OnBtnMagicTaskGift);

        //任务
        BtnTask.onClick.AddListener(OnBtnTask);
        //钓鱼按钮
        BtnFish.onClick.AddListener(OnBtnFish);
        //签到
        BtnSign.onClick.AddListener(OnBtnSign);
        //雇佣农夫
        BtnWorker.onClick.AddListener(OnBtnWorker);
        //仓库
        BtnWarehouse.onClick.AddListener(OnBtnWarehouse);
        //蔬菜店
        BtnFruit.onClick.AddListener(OnBtnFruit);
    }
    /// <summary>
    /// Keeps a smoothed frame time and shows or hides the finger tip according to the first touch.
    /// </summary>
    protected override void OnUpdate()
    {
        // Exponential moving average with weight 0.1: from 0.020 with a 0.030 frame it becomes
        // 0.020 + 0.010 × 0.1 = 0.021.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            // Any new touch hides the tip at once; lifting the finger schedules it to come back
            // after an idle delay.
            if (touch.phase == TouchPhase.Began)
            {
                _touchPoint = touch.position;
                HideImgTip();
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                // Vector3.zero converts implicitly to a Vector2 here.
                _touchPoint = Vector3.zero;
                PrepareShowImgTip();
            }
        }
    }
    /// <summary>
    /// Releases every event binding and every named timer this view launched, so no callback
    /// reaches destroyed widgets.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventSystem ms = Singleton<EventSystem>.Instance;
        ms.UnBind(_addDiamondEO);
        ms.UnBind(_consumeDiamondEO);

        ms.UnBind(_addGoldEO);
        ms.UnBind(_consumeGoldEO);

        ms.UnBind(_plantChangeStageEO);
        ms.UnBind(_plantChangeStageCompleteEO);

        ms.UnBind(_itemChangeEO);
        ms.UnBind(_sellAllItemEO);
        ms.UnBind(_sellItemEO);

        ms.UnBind(_playerEnterPlantBlockEO);
        ms.UnBind(_playerExitPlantBlockEO); 
        ms.UnBind(_SelectVehicleEO);
        
        ms.UnBind(_guideCompleteEO);
        ms.UnBind(_addBlockEO);
        ms.UnBind(_worldLoadedEO);

        ms.UnBind(_taskUpdateEO);
        ms.UnBind(_taskCompleteEO);

        ms.UnBind(_refreshLevelEO);
        ms.UnBind(_playerEnhanceOverEO);
        ms.UnBind(_dailySignEO);

        ms.UnBind(_PlayerBtnEnhanceClickEO);
        ms.UnBind(_PlayerBtnEnhanceObtainEO);
        ms.UnBind(_GetNewFeatureEO);

        // Each Kill passes this view as owner, matching the owner given to Launch elsewhere in the
        // class.
        TimerManager ts = Singleton<TimerManager>.Instance;
        ts.Kill(eTimerName.MainViewTipFinger, this);
        ts.Kill(eTimerName.MagicGiftIconCD, this);
        ts.Kill(eTimerName.PiggyBankIconCD, this);
        ts.Kill(eTimerName.EnhanceTime, this);

        // Ends any running enhance on PlayerMgr, since the on-screen countdown dies with this
        // view.
        Singleton<PlayerMgr>.Instance.OnEnhanceOver();
    }

    
    #region 开放接口
    /// <summary>
    /// Three cases: before the first guide is complete only a centred plain button can show, with
    /// its finger hint until the first operation; while enhanced only the centred enhance button
    /// shows without its ad badge; otherwise both show side by side with the ad badge.
    /// </summary>
    public void UpdateBtnPlantState()
    { 
        // Before the guide, the enhance button stays hidden even when _btnPlantShow is true.
        if (!Singleton<StorageMgr>.Instance.isFirstComplete())
        {
            if (_btnPlantShow)
            {
                BtnPlant.gameObject.SetActive(true);
                BtnPlantEnhance.gameObject.SetActive(false);
                BtnPlant.transform.localPosition = new Vector3(0, -250, 0);
                BtnPlant.transform.Find("FinTip").gameObject.SetActive(!Singleton<StorageMgr>.Instance.isNonFirstOp());
                return;
            }
            BtnPlant.gameObject.SetActive(false);
            BtnPlantEnhance.gameObject.SetActive(false);
            return;
        }
        
        // Reached only after the guide is complete.
        if (_btnPlantShow)
        {
            if(Singleton<PlayerMgr>.Instance.IsEnhance())
            {
                BtnPlant.gameObject.SetActive(false);
                BtnPlantEnhance.gameObject.SetActive(true);
                BtnPlantEnhance.transform.localPosition = new Vector3(0, -250, 0);
                BtnPlantEnhance.transform.Find("ImgAD").gameObject.SetActive(false);                
            }
            else
            {
                BtnPlant.gameObject.SetActive(true);
                BtnPlant.transform.Find("FinTip").gameObject.SetActive(false);

                BtnPlantEnhance.gameObject.SetActive(true);
                // Plain at (100,-250), enhance at (-100,-250), as set by the location fields.
                BtnPlant.transform.localPosition = _plantLocation;
                BtnPlantEnhance.transform.localPosition = _plantEnhanceLocation;
                BtnPlantEnhance.transform.Find("ImgAD").gameObject.SetActive(true);
            }            
            return;
        }

        BtnPlant.gameObject.SetActive(false);
        BtnPlantEnhance.gameObject.SetActive(false);
    }
    /// <summary>
    /// Returns the world position of an item's shop row if that row is active, otherwise the fruit
    /// shop button's position; OnSellItem uses it to place the flying icon.
    /// </summary>
    public Vector3 GetFruitIconPosition(int id)
    {
        if (_fruitItemRenderMap.TryGetValue(id, out var res))
        {
            if (res.gameObject.activeSelf)
            {
                return res.position;
            }
        }
        
        return BtnFruit.transform.position;
    }
    /// <summary>
    /// Stores which block and tree the apple button targets and shows it, which also hides the
    /// plant buttons.
    /// </summary>
    public void ShowAppleBtn(int appleBlockId, int appleTreeId)
    {
        _appleBlockId = appleBlockId;
        _appleTreeId = appleTreeId;
        ChangeBtnAppleTreeState(true);
    }
    /// <summary>
    /// Clears the tree id and hides the apple button; _appleBlockId keeps its last value.
    /// </summary>
    public void HideAppleBtn()
    {
        _appleTreeId = 0;
        ChangeBtnAppleTreeState(false);
    }
    /// <summary>
    /// Reveals a newly unlocked warehouse or worker button by flying the Dynaic image from its rest
    /// spot to that button's place over one linear second; other feature types are ignored.
    /// </summary>
    private void OnNewFeature(params object[] args)
    {
        var type = (NewFeatureType) args[0];
        if (type == NewFeatureType.Warehouse)
        {
            Dynaic.gameObject.SetActive(true);
            Dynaic.sprite = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslOther, "warehouse");
            // OnComplete runs once the move ends and swaps the flying image for the real button.
            var sequence = Dynaic.transform.DOLocalMove(new Vector3(-270,334,0),1.0f).OnComplete(OnShowWarehouseBtn);
            sequence.SetEase(Ease.Linear);
        }else if (type == NewFeatureType.Worker)
        {
            Dynaic.gameObject.SetActive(true);
            Dynaic.sprite = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.RslOther, "worker");
            var sequence = Dynaic.transform.DOLocalMove(new Vector3(-225,334,0),1.0f).OnComplete(OnShowWorkerBtn);
            sequence.SetEase(Ease.Linear);
        }
    }
    /// <summary>
    /// Puts the flying image back at local zero and hides it so the next feature reveal starts from
    /// the same point.
    /// </summary>
    private void OnShowWarehouseBtn()
    {
        Dynaic.transform.localPosition =new Vector3(0,0,0);
        Dynaic.gameObject.SetActive(false);
        BtnWarehouse.gameObject.SetActive(true);
    }
    /// <summary>
    /// Besides revealing the worker button, reports the hire to the guide tracker and asks
    /// FarmerMgr to add a farmer with fixed arguments.
    /// </summary>
    private void OnShowWorkerBtn()
    {
        Dynaic.transform.localPosition =new Vector3(0,0,0);
        Dynaic.gameObject.SetActive(false);
        BtnWorker.gameObject.SetActive(true);
        Singleton<GuideMgr>.Instance.TrackNewerHireWork();
        Singleton<FarmerMgr>.Instance.AddFarmer(466, 0, 0, 462);
    }
    /// <summary>
    /// A completed sign-in clears the red dot on the sign button.
    /// </summary>
    private void onDailySign(params object[] args)
    {
        TipSign.gameObject.SetActive(false);
    }
    #endregion

    #region 金币钻石
    /// <summary>
    /// Add and consume handlers ignore the event args and reread the total from MoneyMgr, so the
    /// label shows the current balance whatever amount changed.
    /// </summary>
    private void OnAddDiamond(params object[] args)
    {
        var diamondNum = Singleton<MoneyMgr>.Instance.GetDiamond();
        TextDiamond.text = MathUtils.GetShowNum(diamondNum);
    }
    private void OnConsumeDiamond(params object[] args)
    {
        var diamondNum = Singleton<MoneyMgr>.Instance.GetDiamond();
        TextDiamond.text = MathUtils.GetShowNum(diamondNum);
    }

    /// <summary>
    /// Besides refreshing the label, each gold gain rechecks whether a farmer can be unlocked and,
    /// if so, shows the "newer" marker on the worker button.
    /// </summary>
    private void OnAddGold(params object[] args)
    {
        var goldNum = Singleton<MoneyMgr>.Instance.GetGold();
        TextGold.text = MathUtils.GetShowNum(goldNum);
        //解锁农夫
        if (Singleton<FarmerMgr>.Instance.CanUnlocked())
        {
            // This marker is cleared only when the worker button is clicked.
            BtnWorker.transform.Find("newer").gameObject.SetActive(true);
        }        
    }
    private void OnConsumeGold(params object[] args)
    {
        var goldNum = Singleton<MoneyMgr>.Instance.GetGold();
        TextGold.text = MathUtils.GetShowNum(goldNum);
    }
    #endregion

    #region 植物
    /// <summary>
    /// Args are block id, plant id and the plant's world position; a plant id of zero or below is
    /// ignored.
    /// </summary>
    private void OnPlantChangeStage(params object[] args)
    {
        int blockId = (int)args[0];
        int plantId = (int)args[1];
        // Returns before args[2] is read, so an empty block needs no position argument.
        if (plantId <= 0)
            return;
        Vector3 plantPos = (Vector3)args[2];
        PlantInfo plantInfo;
        // Reuses the block's existing widget; otherwise one is instantiated from the UIComponent
        // bundle, parented to this view and kept in the map.
        if (_plantInfoMap.TryGetValue(blockId, out plantInfo))
        {
            plantInfo.SetBlockInfo(plantPos, plantId);
            plantInfo.gameObject.SetActive(true);
        }
        else
        {
            GameObject plantInfoObj = GameObject.Instantiate(AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.UIComponent, "PlantInfo"));
            if (plantInfoObj != null)
            {
                plantInfoObj.transform.SetParent(transform.transform, false);
                // Converts the plant's world position to screen space so the widget sits over the
                // plant as seen by the main camera.
                plantInfoObj.transform.position = Camera.main.WorldToScreenPoint(plantPos);
                plantInfoObj.SetActive(true);
                plantInfo = plantInfoObj.GetComponent<PlantInfo>();
                plantInfoObj.GetComponent<PlantInfo>().SetBlockInfo(plantPos, plantId);
                _plantInfoMap.Add(blockId, plantInfo);
            }
        }
        // A stage change hides the plant buttons; OnPlantChangeStageComplete shows them again if
        // the player still stands on that plant.
        _btnPlantShow = false;
        UpdateBtnPlantState();
    }
    /// <summary>
    /// Args are a union block index and the new stage; when any block the player stands on belongs
    /// to that union block, records the stage, swaps the button icons and shows the plant buttons
    /// once.
    /// </summary>
    private void OnPlantChangeStageComplete(params object[] args)
    {
        var blockIndex = (int)args[0];
        // An index that is not a plant union block is ignored.
        if (!Singleton<WorldMgr>.Instance.GetPlantUnionBlock(blockIndex, out var block))
            return;
        var plantState = (ePlantStage)args[1];
        var plantIdList = block.GetPlantIdList();
        // The break stops after the first matching block so the button state is set only once.
        foreach (var stayPlantId in _stayPlantIdList)
        {
            if (plantIdList.Contains(stayPlantId))
            {
                Singleton<WorldMgr>.Instance.SetCurrentPlantStage(plantState);
                ChangeBtnPlantImage(plantState);
                _btnPlantShow = true;
                UpdateBtnPlantState();
                break;
            }
        }
    }
    #endregion

    #region 蔬菜店

    /// <summary>
    /// Keeps one item's shop row in step with its count from MoneyMgr: a positive count moves the
    /// row under Content and shows it, zero or less parks it hidden under OtherRoot.
    /// </summary>
    private void OnItemChange(params object[] args)
    {
        int id = (int)args[0];

        int num = Singleton<MoneyMgr>.Instance.GetItemNum(id);
        if (!_fruitItemRenderMap.TryGetValue(id, out var res))
        {
            res = CreateFruitItemRender(id);
        }

        // Re-parenting under Content appends the row at the end, so the list order follows when
        // items last went positive.
        if (num > 0)
        {
            res.Find("text").GetComponent<Text>().text = MathUtils.GetShowNum(num);
            res.SetParent(Content);
            res.gameObject.SetActive(true);
        }
        else
        {
            // The count label is not updated here, so a parked row keeps its old number until it
            // comes back.
            res.SetParent(OtherRoot);
            res.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Spawns a random 10 to 19 ad coins that split the sale total, then hides every shop row; e.g.
    /// 150 over 12 coins gives 12 each.
    /// </summary>
    private void OnSellAllItem(params object[] args)
    {
        var moneyNum = (int)args[0];

        // UnityEngine.Random.Range with ints excludes the upper bound, so 20 is never picked.
        int iconCount = UnityEngine.Random.Range(10, 20);
        var iconMoneyNum = Mathf.FloorToInt(moneyNum / iconCount);
        for (int i = 0; i < iconCount; i++)
        {
            if (!Singleton<PoolMgr>.Instance.GetPool(ePoolName.ItemIcon, out var pool))
                return;

            Singleton<MoneyMgr>.Instance.CreateAdCoinObj(iconMoneyNum);
        }
        
        // 清除已经售卖的物品
        foreach (var fruitItem in _fruitItemRenderMap)
        {
            // Rows are hidden but stay parented where they were and remain in the map.
            fruitItem.Value.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// For the market tied to the block, finds the first listed good with sell info, books that
    /// sale, and flies an item icon between its shop row and the block, spawning a coin when the
    /// icon finishes.
    /// </summary>
    private void OnSellItem(params object[] args)
    {
        var blockIndex = (int)args[0];
        if (!Singleton<WorldMgr>.Instance.GetBlock(blockIndex, out var block))
            return;
        if (!Singleton<AutoConfig>.Instance.o_config_farm.TryGetValue(blockIndex, out var config))
            return;
        if (!Singleton<AutoConfig>.Instance.o_config_market_map.TryGetValue(config._blockId, out var marketConfig))
            return;

        // The loop breaks after the first sellable good, so one event sells at most one item.
        for (int i = 0; i < marketConfig.goods.Length; i++)
        {
            if (Singleton<MoneyMgr>.Instance.GetSellItemInfo(marketConfig.goods[i], out var item))
            {
                if (!Singleton<PoolMgr>.Instance.GetPool(ePoolName.ItemIcon, out var pool))
                    return;
                var icon = pool.RentObject<ItemIcon>();
                if (icon == null)
                    return;

                icon.transform.SetParent(transform, false);
                // The icon starts over the item's shop row, or the shop button when that row is
                // hidden.
                icon.transform.position = GetFruitIconPosition(item._itemId);
                Singleton<MoneyMgr>.Instance.SellItemInfo(item);
                var originPos = Camera.main.WorldToScreenPoint(block.transform.position);
                // Passes the block's screen position as origin; the callback ignores its argument
                // and creates the coin for the sold item at this block.
                icon.OnInit(item._itemId, originPos, a =>
                {
                    Singleton<MoneyMgr>.Instance.CreateCoinObj(item, blockIndex);
                });

                // Any missing pool or failed rent returns early, after the sale is booked only if
                // it fails at the rent step.
                break;
            }
        }
    }
    #endregion

    #region 玩家

    /// <summary>
    /// Records the block under the player; when it is a plant block whose union block is not
    /// mid-change, shows the plant buttons with that stage's icons.
    /// </summary>
    private void OnPlayerEnterPlantBlock(params object[] args)
    {
        var blockIndex = (int)args[0];
        // When the block joins a union block with one already recorded, it is added and the method
        // returns without touching the buttons, since they were set on entering the first block.
        foreach (var stayPlantId in _stayPlantIdList)
        {
            var isUnion = Singleton<WorldMgr>.Instance.CheckUnionBlock(blockIndex, stayPlantId);
            if (isUnion)
            {
                _stayPlantIdList.Add(blockIndex);
                return;
            }
        }

        // Contains check keeps the same block from being listed twice.
        if (!_stayPlantIdList.Contains(blockIndex))
            _stayPlantIdList.Add(blockIndex);


        if (!Singleton<WorldMgr>.Instance.GetBlock(blockIndex, out var block))
            return;

        if (!block.IsPlantBlock())
            return;

        if (!Singleton<WorldMgr>.Instance.GetPlantUnionBlockById(block.GetIndex(), out var unionBlock))
            return;

        // A union block that is changing stage gets its buttons later from
        // OnPlantChangeStageComplete.
        if (unionBlock.IsChangeStage())
            return;

        var plantStage = unionBlock.GetPlantStage();
        Singleton<WorldMgr>.Instance.SetCurrentPlantStage(plantStage);
        ChangeBtnPlantImage(plantStage);
        _btnPlantShow = true;
        UpdateBtnPlantState();
    }
    /// <summary>
    /// Removes the block; only when none remain does the player count as off all plant blocks,
    /// which resets the current stage to Empty and hides the buttons.
    /// </summary>
    private void OnPlayerExitPlantBlock(params object[] args)
    {
        var blockIndex = (int)args[0];
        _stayPlantIdList.Remove(blockIndex);
        // Remove returns false for a block never recorded, and the count check still runs.
        if (_stayPlantIdList.Count == 0)
        {
            Singleton<EventSystem>.Instance.Fire(eEventType.PlayerExitAllPlantBlock);
            Singleton<WorldMgr>.Instance.SetCurrentPlantStage(ePlantStage.Empty);
            _btnPlantShow = false;
            UpdateBtnPlantState();
        }
    }
    /// <summary>
    /// Any vehicle selection shows the mount button; the id is read but not used.
    /// </summary>
    private void OnSelectVehicle(params object[] args)
    {
        var vehicleId = (int)args[0];
        BtnMount.gameObject.SetActive(true);
    }
    #endregion

    #region 其他
    /// <summary>
    /// Finishing the guide can unlock the task bar and the enhance button.
    /// </summary>
    private void OnGuideComplete(params object[] args)
    {
        UpdateBtnTask();
        UpdateBtnEnhanceState();
    }
    /// <summary>
    /// Reacts to the open-block count reaching exact thresholds, with one-off popups, then lets an
    /// NPC speak for the new block and tells the guide tracker.
    /// </summary>
    private void OnAddBlock(params object[] args)
    {
        //签到开启
        int opBlockCount = Singleton<WorldMgr>.Instance.GetOpenBlockCount();
        // Equality, not >=, so the sign-in dialog opens only on the opening that makes the count
        // exactly 49.
        if (opBlockCount == _openBtnSignIconBlock)
        {
            BtnSign.gameObject.SetActive(true);
            //第一次解锁为49开启签到弹板
            Singleton<UIManager>.Instance.ShowLayer<DailySignDialog>(eUIType.DailySignDialog);
        }
        UpdateMagicGiftBtnState();
        UpdateBtnPiggyBankState();
        // At exactly 31 blocks the magic gift button appears and its dialog opens once.
        if (opBlockCount == MagicGiftOpenBlock)
        {
            BtnMagicGiftTask.gameObject.SetActive(true);
            BtnMagicGift.gameObject.SetActive(true);
            Singleton<UIManager>.Instance.ShowLayer<MagicGiftDialog>(eUIType.MagicGiftDialog);
        }
        if (opBlockCount == _openBtnSignIconBlock)
        {
            TipSign.gameObject.SetActive(true);
        }
        //开启钓鱼按钮
        if (opBlockCount == _openBtnFishIconBlock)
        {
            BtnFish.gameObject.SetActive(true);
        }
        if(opBlockCount == _openBtnShopIconBlock)
        {
            BtnShop.gameObject.SetActive(true);
        }
        if (opBlockCount == _openBtnMapIconBlock)
        {
            BtnMap.gameObject.SetActive(true);
        }
        // args[0] is the new block's index, used for NPC lines.
        int blockIndex = (int)args[0];
        if (Singleton<NpcSayingsMgr>.Instance.Hasencounter(blockIndex))
        {
            Singleton<NpcSayingsMgr>.Instance.Say(blockIndex);
        }

        Singleton<GuideMgr>.Instance.TrackNewerOpenBlock();
    }

    /// <summary>
    /// Recomputes every unlock-driven button from the current open-block count, the task bar and
    /// the level bar once the world is ready; levelUp is false so no reward dialog shows.
    /// </summary>
    private void OnWorldLoaded(params object[] args)
    {
        UpdateMagicGiftBtnState();
        UpdateBtnPiggyBankState();
        UpdateBtnEnhanceState();
        UpdateBtnTask();
        UpdateLevelInfo(false);
        UpdateDailySign();
        UpdateBtnFish();
        UpdateBtnShop();
        UpdateBtnMap();
        UpdateBtnWorker();
        UpdateBtnWarehouse();
    }

    /// <summary>
    /// A task change refreshes the bar and starts collapsing it.
    /// </summary>
    private void OnTaskUpdate(params object[] args)
    {
        UpdateBtnTask();
        HideTaskBg();
    }

    /// <summary>
    /// A completed task expands the bar so the claim prompt is seen, then refreshes it.
    /// </summary>
    private void OnTaskComplete(params object[] args)
    {
        ShowTaskBg();
        UpdateBtnTask();
    }

    /// <summary>
    /// args[0] is true when the change was a level-up, which also opens the level reward dialog.
    /// </summary>
    private void OnRefreshLevel(params object[] args)
    {
        var levelUp = (bool)args[0];
        UpdateLevelInfo(levelUp);
    }
    /// <summary>
    /// When enhance ends, the plant buttons return to the non-enhanced layout.
    /// </summary>
    private void OnPlayerEnhanceOver(params object[] args)
    {
        UpdateBtnPlantState();
    }
    /// <summary>
    /// An enhance click raised elsewhere goes through the same path as the HUD enhance button, ad
    /// included.
    /// </summary>
    private void OnPlaterEnhanceStart(params object[] args)
    {
        OnBtnEnhance();
    }
    /// <summary>
    /// Skips the ad and applies the reward as if the enhance button's video had ended.
    /// </summary>
    private void OnPlayerEnhanceObtain(params object[] args)
    {
        onEnhanceBtnVideoPlayEnd();
    }

    #endregion

    /// <summary>
    /// Loads the stage icon for the plain button and the same name with "Super" appended for the
    /// enhance button, e.g. "X" and "XSuper"; a sprite that fails to load leaves that image
    /// unchanged.
    /// </summary>
    private void ChangeBtnPlantImage(ePlantStage plantStage)
    {
        string spriteName = Singleton<WorldMgr>.Instance.GetPlantStateIcon(plantStage);
        var spr = AssetBundleMgr.LoadResUI<Sprite>(_uiType, spriteName);
        if (spr != null)
        { 
            ImgPlant.sprite = spr;
            ImgPlant.SetNativeSize();
        }

        // SetNativeSize resizes each image to its new sprite.
        spr = AssetBundleMgr.LoadResUI<Sprite>(_uiType, string.Format("{0}Super", spriteName));
        if (spr != null)
        {
            ImgPlantEnhance.sprite = spr;
            ImgPlantEnhance.SetNativeSize();
        }
    }
    /// <summary>
    /// Showing the apple button always hides the plant buttons; hiding it leaves them as they are.
    /// </summary>
    private void ChangeBtnAppleTreeState(bool state)
    {
        _appleTreeState = state;
        BtnAppleTree.gameObject.SetActive(state);
        if (state)
        {
            //苹果树出现隐藏植物相关按钮
            _btnPlantShow = false;
            UpdateBtnPlantState();
        }
    }

    #region 点击事件

    /// <summary>
    /// Hides the plant buttons, tells listeners the player acted, reports a harvest to the server
    /// if the current stage is harvest, and notifies the guide tracker.
    /// </summary>
    private void OnBtnPlantClick()
    {
        _btnPlantShow = false;
        UpdateBtnPlantState();
        Singleton<EventSystem>.Instance.Fire(eEventType.PlayerDoAction);
        // The harvest check runs after PlayerDoAction fires, so it sees the state listeners left.
        if (Singleton<WorldMgr>.Instance.CurrentIsHarverstState())
        {
            base.StartCoroutine(
                GameNetMgr.SendPlayerEvent(StorageMgr.GetUserId(), 1004, "收获:普通")
            ); 
        }
        Singleton<GuideMgr>.Instance.TrackNewerPlant();
    }
    /// <summary>
    /// While enhanced this is a plain plant click; otherwise it plays a rewarded video that starts
    /// enhance, reporting a harvest first if the stage is harvest.
    /// </summary>
    private void OnBtnPlantEnhanceClick()
    {
        // Enhanced: the button shows without its ad badge and acts like the plain one.
        if (Singleton<PlayerMgr>.Instance.IsEnhance())
        {
            OnBtnPlantClick();
            return;
        }
        if (Singleton<WorldMgr>.Instance.CurrentIsHarverstState())
        {
            base.StartCoroutine(
                GameNetMgr.SendPlayerEvent(StorageMgr.GetUserId(), 1004, "收获:强化")
            ); 
        }

        var mapData = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("农场操作强化-广告点击", mapData);
        // Enhance starts only in the video end callback.
        Singleton<ADMgr>.Instance.ShowVideoSimplicity(OnEnhancePlantVideoPlayEnd);
    }
    /// <summary>
    /// Starts tree shaking: hides the button, moves the player to the stored block, sets the tree
    /// to shake, switches camera, opens the tree view and announces PlayShakeTree.
    /// </summary>
    private void OnBtnAppleTreeClick()
    {
        ChangeBtnAppleTreeState(false);
        Singleton<PlayerMgr>.Instance.MoveToAppleBlock(_appleBlockId);
        Singleton<PlayerMgr>.Instance.SetShakeTreeId(_appleTreeId);
        Singleton<CameraMgr>.Instance.ChangeGameCamera();
        Singleton<TreeCtrl>.Instance.OpenTreeView();
        Singleton<EventSystem>.Instance.Fire(eEventType.PlayShakeTree);
        //引导 点击树木
        Singleton<GuideMgr>.Instance.TrackNewerTree(eTreeEvent.Start);
    }
    /// <summary>
    /// Does nothing when there is no player in the world.
    /// </summary>
    private void OnBtnMount()
    {
        var player = Singleton<WorldMgr>.Instance.GetPlayer();
        if (player == null)
            return;
        player.OnUseMount();
    }

    /// <summary>
    /// Toggles the fruit list between local X of -50 (shown) and 50 (hidden) with a 1-second slide.
    /// </summary>
    private void OnBtnFruit()
    {
        // Ignores taps until the running slide's OnComplete clears the flag.
        if (_svMoving)
            return;

        _svMoving = true;
        if (_svFruitShow)
        {
            _svFruitShow = false;
            // The flag flips when the slide starts, so a fast second tap after completion reverses
            // direction.
            SVFruit.DOLocalMoveX(50, 1f).OnComplete(() =>
            {
                _svMoving = false;
            });
        }
        else
        {
            _svFruitShow = true;
            SVFruit.DOLocalMoveX(-50, 1f).OnComplete(() =>
            {
                _svMoving = false;
            });
        }
    }
    /// <summary>
    /// Sign, shop, map, settings, piggy bank and warehouse buttons only open their layer through
    /// UIManager.
    /// </summary>
    private void OnBtnSign()
    {
        Singleton<UIManager>.Instance.ShowLayer<DailySignDialog>(eUIType.DailySignDialog);
    }
    private void OnBtnShop()
    {
        Singleton<UIManager>.Instance.ShowLayer<ShopView>(eUIType.ShopView);
    }
    /// <summary>
    /// Below shown level 10 an alert is shown and the scene stays; at 10 or more the fish scene
    /// loads asynchronously after LogicManager is told of the switch.
    /// </summary>
    private void OnBtnFish(){
        var curLevel = Singleton<LevelMgr>.Instance.GetShowLevel();
        // The level is checked here too, since the button itself unlocks by open blocks, not
        // level.
        if (curLevel < 10)
        {
            CommonAlertDialog.show("我的渔场", "全新海域场景将在10级开启哦！", null);
            return;
        }
        Singleton<LogicManager>.Instance.OnChangeFishScene();
        // This view is destroyed with the scene, and OnDestroy ends enhance and kills its timers.
        SceneManager.LoadSceneAsync("FishScene");
    }
    private void OnBtnMap()
    {
        Singleton<UIManager>.Instance.ShowLayer<MapView>(eUIType.MapView);
    }
    private void OnBtnSet()
    {
        //SetDialog 设置界面 按钮（完成）
        Singleton<UIManager>.Instance.ShowLayer<SettingDialog>(eUIType.SettingDialog);
    }
    private void OnBtnPiggyBank()
    {
        Singleton<UIManager>.Instance.ShowLayer<PiggyBankDialog>(eUIType.PiggyBankDialog);
    }
    /// <summary>
    /// Opening the worker dialog clears the unlock marker set in OnAddGold.
    /// </summary>
    private void OnBtnWorker()
    {
        BtnWorker.transform.Find("newer").gameObject.SetActive(false);
        Singleton<UIManager>.Instance.ShowLayer<WorkerDialog>(eUIType.WorkerDialog);
    }
    private void OnBtnWarehouse()
    {
        Singleton<UIManager>.Instance.ShowLayer<WarehouseDialog>(eUIType.WarehouseDialog); 
    }
    /// <summary>
    /// No-op while enhanced; otherwise plays a rewarded video whose end callback starts enhance and
    /// reports the reward.
    /// </summary>
    private void OnBtnEnhance()
    {
        if (Singleton<PlayerMgr>.Instance.IsEnhance())
            return;
        var mapData = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("强化-固定位置-广告点击", mapData);
        Singleton<ADMgr>.Instance.ShowVideoSimplicity(onEnhanceBtnVideoPlayEnd);
    }
    #endregion

    #region 魔法的礼物
    /// <summary>
    /// Remaining magic gift cooldown, in the units TimeUtils.GetTimerDelay returns.
    /// </summary>
    public int GetMagicGiftCD()
    {
        return _magicGiftCd;
    }
    /// <summary>
    /// True while the magic gift cooldown runs.
    /// </summary>
    public bool IsMagicGiftCd()
    {
        return _magicGiftCdFlag;
    }
    private void OnBtnMagicGift()
    {
        Singleton<UIManager>.Instance.ShowLayer<MagicGiftDialog>(eUIType.MagicGiftDialog);
    }
    private void OnBtnTask()
    {
        ChangeTaskBg();
    }
    /// <summary>
    /// Tapping the reward bubble plays a video while no cooldown runs; the gold is granted in
    /// OnMagicTaskReward.
    /// </summary>
    private void OnBtnMagicTaskGift()
    {
        if (_magicGiftCdFlag)
        {
            return;
        }
        var mapData = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("魔法的礼物任务弹出-广告点击", mapData);
        Singleton<ADMgr>.Instance.ShowVideoSimplicity(OnMagicTaskReward);
    } 
    /// <summary>
    /// After the video: collapses the bubble, queues a gold reward dialog for next frame with the
    /// amount saved by GetMagicGiftRewardNum, starts the cooldown, reports the ad reward and logs
    /// an analytics event.
    /// </summary>
    private void OnMagicTaskReward()
    {
        HideMagicTaskBg();
        Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowRewardDialog, eCommonRewardType.Gold, "gold0",_MagicTaskGoldNum);
        // Only when a MainView is registered with UIManager does the cooldown start, and it runs
        // on this instance.
        if (Singleton<UIManager>.Instance.GetSingletonUi<MainView>(eUIType.MainView, out var mainView))
        {
            OnMagicGiftCD();
        }
        // The reported amount is the same _MagicTaskGoldNum shown in the dialog.
        base.StartCoroutine(
            GameNetMgr.SendADReward(7, "", 1003, 102, this._MagicTaskGoldNum, 1, "")
        );
        
        var mapData = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("魔法的礼物任务弹出-广告完成", mapData);
    }
    /// <summary>
    /// Starts a 120-second cooldown on the magic gift and shows its countdown; an earlier timer of
    /// the same name is killed first so two never tick at once.
    /// </summary>
    public void OnMagicGiftCD()
    {
        _magicGiftCdFlag = true;
        // GetTimerDelay converts seconds into the timer's units, both for the total and the
        // one-second step.
        _magicGiftCd = TimeUtils.GetTimerDelay(120);
        int interval = TimeUtils.GetTimerDelay(1);
        TextGiftCD.transform.parent.gameObject.SetActive(true);
        Singleton<TimerManager>.Instance.Kill(eTimerName.MagicGiftIconCD, this);
        // Each tick shows the remaining value and then subtracts one step; from a start of 120
        // with step 1 the label reads 120 down to 0, and the tick that drops it to -1 ends the
        // cooldown.
        Singleton<TimerManager>.Instance.Launch(eTimerName.MagicGiftIconCD, GlobalDefine.Nodelay, _magicGiftCd, interval, this, (args) =>
        {
            TextGiftCD.text = TimeUtils.GetTimeFormat(_magicGiftCd, "{0}:{1}");
            _magicGiftCd -= interval;
            // On expiry the flag clears, the label hides, the timer stops and the reward bubble
            // cycle restarts.
            if(_magicGiftCd < 0)
            {
                _magicGiftCdFlag = false;
                TextGiftCD.transform.parent.gameObject.SetActive(false);
                Singleton<TimerManager>.Instance.Kill(eTimerName.MagicGiftIconCD, this);
                ShowMagicTaskBg();
            }
        });
    }
    /// <summary>
    /// Last reward amount fetched, without asking WorldMgr again.
    /// </summary>
    public int GetMagicGiftGold()
    {
        return _MagicTaskGoldNum;
    }
    /// <summary>
    /// Fetches a fresh reward amount from WorldMgr and keeps it for the bubble label and the
    /// reward.
    /// </summary>
    public int GetMagicGiftRewardNum()
    {
        _MagicTaskGoldNum = Singleton<WorldMgr>.Instance.GetMagicGiftReward();
        return _MagicTaskGoldNum;
    }

    #endregion

    #region 存钱罐
    /// <summary>
    /// Piggy bank countdown with the same 120-second, one-step tick logic as the magic gift, but
    /// nothing follows its expiry apart from hiding the label.
    /// </summary>
    public void OnPiggyBankCD()
    {
        _piggyBankCdFlag = true;
        _piggyBankCd = TimeUtils.GetTimerDelay(120);
        int interval = TimeUtils.GetTimerDelay(1);
        TextPiggyBankCD.transform.parent.gameObject.SetActive(true);
        Singleton<TimerManager>.Instance.Kill(eTimerName.PiggyBankIconCD, this);
        Singleton<TimerManager>.Instance.Launch(eTimerName.PiggyBankIconCD, GlobalDefine.Nodelay, _piggyBankCd, interval, this, (args) =>
        {
            TextPiggyBankCD.text = TimeUtils.GetTimeFormat(_piggyBankCd, "{0}:{1}");
            _piggyBankCd -= interval;
            if (_piggyBankCd < 0)
            {
                _piggyBankCdFlag = false;
                TextPiggyBankCD.transform.parent.gameObject.SetActive(false);
                Singleton<TimerManager>.Instance.Kill(eTimerName.PiggyBankIconCD, this);
            }
        });
    }
    #endregion

    #region 强化
    /// <summary>
    /// Starts enhance on PlayerMgr and a countdown of its EnhanceCD seconds; the lambda captures
    /// the local frame, so each tick decrements that same variable.
    /// </summary>
    public void OnEnhanceVideoPlayEnd()
    {
        Singleton<PlayerMgr>.Instance.OnEnhance();
        int interval = TimeUtils.GetTimerDelay(1);
        // Read after OnEnhance, so the countdown uses the cooldown value as it stands once enhance
        // has begun.
        int frame = TimeUtils.GetTimerDelay(Singleton<PlayerMgr>.Instance.EnhanceCD);
        TextEnhanceTime.transform.parent.gameObject.SetActive(true);
        Singleton<TimerManager>.Instance.Kill(eTimerName.EnhanceTime, this);
        // Killing first means a second enhance restarts the countdown from full.
        Singleton<TimerManager>.Instance.Launch(eTimerName.EnhanceTime, GlobalDefine.Nodelay, frame, interval, this, (args) =>
        {
            TextEnhanceTime.text = TimeUtils.GetTimeFormat(frame, "{0}:{1}");
            frame -= interval;
            if (frame < 0)
            {
                TextEnhanceTime.transform.parent.gameObject.SetActive(false);
                Singleton<TimerManager>.Instance.Kill(eTimerName.EnhanceTime, this);
            }
        });
    }
    /// <summary>
    /// Video end for the HUD enhance button: starts enhance, then reports the ad reward and logs an
    /// analytics event.
    /// </summary>
    public void onEnhanceBtnVideoPlayEnd()
    {
        OnEnhanceVideoPlayEnd();
        base.StartCoroutine(
            GameNetMgr.SendADReward(7, "", 1002, 102, 0, 0, "")
        );
        var mapData = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("强化-固定位置-广告完成", mapData);
    }

    /// <summary>
    /// Video end for the plant enhance button; it matches the HUD version except for the reported
    /// code and the analytics label.
    /// </summary>
    public void OnEnhancePlantVideoPlayEnd()
    {
        OnEnhanceVideoPlayEnd();
        base.StartCoroutine(
            GameNetMgr.SendADReward(7, "", 1001, 102, 0, 0, "")
        );
        var mapData = new Dictionary<string, object>();
        TalkingDataSDK.OnEvent("农场操作强化-广告完成", mapData);
    }
    #endregion

    #region 其他

    /// <summary>
    /// Pre-creates a hidden row for every shop item so each has a row before the backpack is read.
    /// </summary>
    private void FruitSVInit()
    {
        foreach (var kvp in Singleton<AutoConfig>.Instance.o_config_shop_map)
        {
            var id = kvp.Key;

            //10000是广告
            if (id == 10000)
                continue;

            // Skips ids that already have a row to keep the map free of duplicates.
            if (_fruitItemRenderMap.TryGetValue(id, out var res))
                continue;
            CreateFruitItemRender(id);
        }
    }
    /// <summary>
    /// Applies saved backpack counts: creates any missing row, places it under Content or OtherRoot
    /// by whether the count is positive, and writes the count.
    /// </summary>
    private void FruitSVRender()
    {
        foreach (var kvp in Singleton<StorageMgr>.Instance.sData.BackpackItemMap)
        {
            var id = kvp.Key;
            var num = kvp.Value;

            if (!_fruitItemRenderMap.TryGetValue(id, out var res))
            {
                res = CreateFruitItemRender(id);
            }

            if (num > 0)
            {
                res.SetParent(Content);
                res.gameObject.SetActive(true);
            }
            else
            {
                res.SetParent(OtherRoot);
                res.gameObject.SetActive(false);
            }

            // Unlike OnItemChange, the label is written for zero counts as well.
            res.Find("text").GetComponent<Text>().text = MathUtils.GetShowNum(num);
        }
    }
    /// <summary>
    /// Clones the ItemRender template under Content, hidden, with its icon loaded from the plant
    /// icon bundle by the id as text; a missing sprite keeps the template's image.
    /// </summary>
    private Transform CreateFruitItemRender(int id)
    {
        Transform item = GameObject.Instantiate(ItemRender);
        item.SetParent(Content, false);
        item.gameObject.SetActive(false);
        var itemImg = item.Find("img");
        var spr = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.PlantIcon,id.ToString());
        if (spr != null)
        {
            itemImg.GetComponent<Image>().sprite = spr;
        }
        // Registers the row; this throws if the id is already mapped, which is why each caller
        // checks first.
        _fruitItemRenderMap.Add(id, item);

        return item;
    }


    /// <summary>
    /// Null check makes the touch handler tolerate a view set up without a tip image.
    /// </summary>
    private void HideImgTip()
    {
        if (ImgTip != null)
        {
            ImgTip.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Restarts the 60-second idle timer after a touch ends; when it fires the finger tip is shown
    /// again.
    /// </summary>
    private void PrepareShowImgTip()
    {
        int interval = TimeUtils.GetTimerDelay(60);
        // Killing first means only the last release counts, so repeated taps keep pushing the tip
        // back.
        Singleton<TimerManager>.Instance.Kill(eTimerName.MainViewTipFinger, this);

        // Delay of 60 seconds, then a single run.
        Singleton<TimerManager>.Instance.Launch(eTimerName.MainViewTipFinger, interval, 1, 1, this, (args) =>
        {
            ImgTip.gameObject.SetActive(true);
        });
    }

    #endregion

    #region 魔法的礼物按钮显示
    /// <summary>
    /// Shows the gift button and its bubble holder from 31 open blocks up, and starts the bubble
    /// cycle if no cooldown runs.
    /// </summary>
    private void UpdateMagicGiftBtnState()
    {
        var isShow = Singleton<WorldMgr>.Instance.GetOpenBlockCount() >= MagicGiftOpenBlock;
        BtnMagicGift.gameObject.SetActive(isShow);
        BtnMagicGiftTask.gameObject.SetActive(isShow);
        //农场任务赞时只播放 魔法的礼物动画
        if (isShow && !_magicGiftCdFlag)
        {
             // ShowMagicTaskBg ignores the call if the bubble is already open, so repeated block
             // openings do not stack cycles.
             ShowMagicTaskBg();
        }
    }

    #endregion

    #region 存钱罐
    /// <summary>
    /// Shows the piggy bank button from 33 open blocks up.
    /// </summary>
    private void UpdateBtnPiggyBankState()
    {
        var isShow = Singleton<WorldMgr>.Instance.GetOpenBlockCount() >= PiggyBankOpenBlock;
        BtnPiggyBank.gameObject.SetActive(isShow);
    }
    #endregion

    #region 强化按钮
    /// <summary>
    /// The enhance button appears only after the first guide is complete.
    /// </summary>
    private void UpdateBtnEnhanceState()
    {
        if (!Singleton<StorageMgr>.Instance.isFirstComplete())
        {
            BtnEnhance.gameObject.SetActive(false);
            return;
        }
        BtnEnhance.gameObject.SetActive(true);
    }
    #endregion

    #region 任务
    /// <summary>
    /// Called when the task dialog returns, expanding the bar again.
    /// </summary>
    private void TaskBgCallBack(LayerReturnData data)
    {
        ShowTaskBg();
    }
    /// <summary>
    /// The task bar is hidden when tasks are not open yet. Otherwise the click
    /// handler is rebuilt on every update. RemoveAllListeners keeps earlier handlers from stacking.
    /// </summary>
    private void UpdateBtnTask()
    {
        if (!Singleton<TaskMgr>.Instance.CheckTaskOpen())
        {
            BtnTask.transform.parent.gameObject.SetActive(false);
            return;
        }
        BtnTask.transform.parent.gameObject.SetActive(true);
        var img = BtnTaskBg.GetComponent<Image>();
        if (!Singleton<TaskMgr>.Instance.IsComplete())
        {
            img.sprite = AssetBundleMgr.LoadResUI<Sprite>(eUIType.MainView, "task0");
            var taskId = Singleton<StorageMgr>.Instance.sData.TaskId;
            
            if (Singleton<AutoConfig>.Instance.o_config_task_map.TryGetValue(taskId, out var taskConfig))
            {
                TextTask.gameObject.SetActive(true);
                TextTaskInfo.gameObject.SetActive(true);
                TextTaskComplete.gameObject.SetActive(false);
                TextTask.text = Singleton<TaskMgr>.Instance.GetTaskContent(taskId);
                // Progress reads saved TaskParam over the task's first parameter, e.g. 3 of 10
                // gives "3/10".
                TextTaskInfo.text = string.Format("{0}/{1}", Singleton<StorageMgr>.Instance.sData.TaskParam, taskConfig.param[0]);
                // The other branches reset the click handler the same way.
                BtnTaskBg.onClick.RemoveAllListeners();
                BtnTaskBg.onClick.AddListener(() => { Singleton<UIManager>.Instance.ShowLayer<TaskDialog>(eUIType.TaskDialog, TaskBgCallBack); });
            }
            else
            {
                TextTask.gameObject.SetActive(false);
                TextTaskInfo.gameObject.SetActive(false);
                TextTaskComplete.gameObject.SetActive(true);
                TextTaskComplete.text = "已全部完成";
                BtnTaskBg.onClick.RemoveAllListeners();
                BtnTaskBg.onClick.AddListener(() => { Singleton<UIManager>.Instance.ShowLayer<TaskDialog>(eUIType.TaskDialog, TaskBgCallBack); });
            }
        }
        else
        {
            //有任务完成时，显示[领取]---点击打开任务界面，领取任务
            img.sprite = AssetBundleMgr.LoadResUI<Sprite>(eUIType.MainView, "task1");
            TextTask.gameObject.SetActive(false);
            TextTaskInfo.gameObject.SetActive(false);
            TextTaskComplete.gameObject.SetActive(true);
            TextTaskComplete.text = "领取奖励";
            BtnTaskBg.onClick.RemoveAllListeners();
            // Claiming the reward goes straight to TaskMgr without opening the dialog, then
            // reports the claim to the server.
            BtnTaskBg.onClick.AddListener(() => {
                Singleton<TaskMgr>.Instance.GetTaskReward();
                // TaskId is read after GetTaskReward returns, so the report carries the id stored
                // at that point.
                int mCurTaskId = Singleton<StorageMgr>.Instance.sData.TaskId;
                base.StartCoroutine(
                    GameNetMgr.SendPlayerEvent(StorageMgr.GetUserId(), 1001, "成功领取任务Id:" + mCurTaskId.ToString())
                );
            });
        }
    }
    /// <summary>
    /// Task button toggle: collapses when the bar counts as open, otherwise expands it.
    /// </summary>
    private void ChangeTaskBg()
    {
        if (_taskBgOpen)
        {
            HideTaskBg();
        }
        else
        {
            ShowTaskBg();
        }
    }
    /// <summary>
    /// Scales the bar to full width over half a second, then marks it open and calls HideTaskBg, so
    /// it collapses again after a further 10 seconds.
    /// </summary>
    private void ShowTaskBg()
    {
        if (_taskBgPlaying)
            return;

        _taskBgPlaying = true;
       // _taskBgPlaying is cleared before HideTaskBg, otherwise that call would return early.
       BtnTaskBg.transform.DOScaleX(1, 0.5f).OnComplete(() => {
            _taskBgPlaying = false;
            _taskBgOpen = true;
            HideTaskBg();
       });
    }
    /// <summary>
    /// Collapses the bar to zero width after a 10-second delay and marks it closed; it does nothing
    /// while an expand tween runs.
    /// </summary>
    private void HideTaskBg()
    {
        if (_taskBgPlaying)
            return;

       // Overlapping hide tweens are not killed, so each one runs its own delay.
       BtnTaskBg.transform.DOScaleX(0, 0.5f).SetDelay(10).OnComplete(() => {
            _taskBgPlaying = false;
            _taskBgOpen = false;
        });
    }

    /// <summary>
    /// One bubble cycle: wait 10 seconds, expand, stay 40 seconds, collapse, then start again,
    /// until the bubble is open or a cooldown runs.
    /// </summary>
    private void ShowMagicTaskBg()
    {
        if (_taskMagicBgOpen || _magicGiftCdFlag)
            return;
        // Refreshes the reward amount before the label is formatted.
        GetMagicGiftRewardNum();
        //新手未完成隐藏领取奖励
        if (Singleton<StorageMgr>.Instance.isFirstComplete())
        {
            BtnMagicTaskBg.gameObject.SetActive(true);
        }
        BtnMagicTaskGold.text = string.Format("X{0}", MathUtils.GetShowNum(_MagicTaskGoldNum));
        // Before the guide is complete the bubble still tweens, but its button stays inactive and
        // is not shown.
        BtnMagicTaskBg.transform.DOScaleX(1, 0.5f).SetDelay(10).OnComplete(() =>
        {
            _taskMagicBgOpen = true;
            DelayHideMagicTaskBg();
        });
    }
    /// <summary>
    /// Ends an expanded bubble after 40 seconds and immediately tries the next cycle.
    /// </summary>
    private void DelayHideMagicTaskBg()
    {
        BtnMagicTaskBg.transform.DOScaleX(0, 0.5f).SetDelay(40).OnComplete(() =>
        {
            _taskMagicBgOpen = false;
            ShowMagicTaskBg();
        });

    }
    /// <summary>
    /// Collapses at once with no delay; used after the reward is claimed.
    /// </summary>
    private void HideMagicTaskBg()
    {
        BtnMagicTaskBg.transform.DOScaleX(0, 0.5f).OnComplete(() =>
        {
            _taskMagicBgOpen = false;
        });
    }
    #endregion

    #region 等级信息
    /// <summary>
    /// Writes the level, the experience ratio and the slider fill from LevelMgr; e.g. 30 of 120
    /// experience shows "30/120" and a fill of 0.25.
    /// </summary>
    private void UpdateLevelInfo(bool levelUp)
    {
        int level = Singleton<LevelMgr>.Instance.GetShowLevel();
        int allExp = Singleton<LevelMgr>.Instance.GetLevelAllExp();
        int currentExp = Singleton<LevelMgr>.Instance.GetCurrentLevelExp();
        TextLevel.text = string.Format("lv:{0}", level);
        TextLevelProgress.text = string.Format("{0}/{1}", currentExp, allExp);
        // Multiplying by 1.0f forces float division, so the fraction is not truncated to 0.
        SliderLevelProgress.value = (currentExp * 1.0f) / allExp;
        // The reward dialog is fired next frame, after the labels are set.
        if (levelUp)
        {
            Singleton<EventSystem>.Instance.FireNextFrame(eEventType.ShowLevelRewardDialog);
        }
    }
    #endregion

    #region 按钮的动画效果 
    /// <summary>
    /// Starts the looping effects for enhance, magic gift, warehouse and worker buttons once at
    /// init.
    /// </summary>
    private void InitBtnAnimation()
    {
        InitBtnEnhanceAnimation();
        InitBtnMagicGiftAnimation();
        PlayBtnWarehouseAnimation();
        PlayBtnWorkerAnimation();
    }

    /// <summary>
    /// Shows the sign button from 49 open blocks up, with its red dot only while today's sign-in is
    /// pending.
    /// </summary>
    private void UpdateDailySign()
    {
        //签到开启
        bool mOpenSign = Singleton<WorldMgr>.Instance.GetOpenBlockCount() >= _openBtnSignIconBlock;
        BtnSign.gameObject.SetActive(mOpenSign);
        // The dot needs both conditions; an unlocked button with sign-in done shows no dot.
        if (!Singleton<DailySignMgr>.Instance.HasSigned() && mOpenSign)
        {
            TipSign.gameObject.SetActive(true);
        }
        else
        {
            TipSign.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The fish, map and shop buttons follow the same &gt;= threshold rule, with 10, 28 and 38 open
    /// blocks.
    /// </summary>
    public void UpdateBtnFish()
    {
        var active = Singleton<WorldMgr>.Instance.GetOpenBlockCount() >= _openBtnFishIconBlock;
        BtnFish.gameObject.SetActive(active);
    }
    public void UpdateBtnMap()
    {
        var active = Singleton<WorldMgr>.Instance.GetOpenBlockCount() >= _openBtnMapIconBlock;
        BtnMap.gameObject.SetActive(active);
    }
    public void UpdateBtnShop()
    {
        var active = Singleton<WorldMgr>.Instance.GetOpenBlockCount() >= _openBtnShopIconBlock;
        BtnShop.gameObject.SetActive(active);
    }

    /// <summary>
    /// Worker and warehouse both unlock at 6 open blocks here, in addition to the fly-in reveal in
    /// OnNewFeature.
    /// </summary>
    private void UpdateBtnWorker()
    {
        var active = Singleton<WorldMgr>.Instance.GetOpenBlockCount() >= _openBtnWorkerIconBlock;
        BtnWorker.gameObject.SetActive(active);
    }

    private void UpdateBtnWarehouse()
    {
        var active = Singleton<WorldMgr>.Instance.GetOpenBlockCount() >= _openBtnWarehouseIconBlock;
        BtnWarehouse.gameObject.SetActive(active);
    }

    #region 强化按钮动画效果
    /// <summary>
    /// Loops forever (SetLoops -1): the light spins a full turn every 5 seconds at constant speed,
    /// the fire bobs 5 units up and back each second, and the ad badge pulses between full size and
    /// 0.9.
    /// </summary>
    private void InitBtnEnhanceAnimation()
    {
        var lightTran = BtnEnhance.transform.Find("light");
        var fireTran = BtnEnhance.transform.Find("fire");
        var adTran = BtnEnhance.transform.Find("ad");
        // FastBeyond360 lets the rotation pass 360 degrees instead of taking the shortest path,
        // which would be no turn at all.
        lightTran.DOLocalRotate(new Vector3(0, 0, 360), 5, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        fireTran.DOLocalMoveY(5, 1).SetRelative(true).SetLoops(-1, LoopType.Yoyo);
        adTran.DOScale(Vector3.one * 0.9f, 1).SetLoops(-1, LoopType.Yoyo);
    }
    /// <summary>
    /// Spins the piggy bank light counter-clockwise once every 5 seconds, forever.
    /// </summary>
    private void InitBtnPigRewardAnimation()
    {
        var lightTran = BtnPiggyBank.transform.Find("light");
        lightTran.DOLocalRotate(new Vector3(0, 0, -360), 5, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
    }
    /// <summary>
    /// Warehouse and worker lights spin counter-clockwise once every 5 seconds, forever.
    /// </summary>
    private void PlayBtnWarehouseAnimation()//仓库按钮（位置）
    {
        var lightTran = BtnWarehouse.transform.Find("light");
        lightTran.DOLocalRotate(new Vector3(0, 0, -360), 5, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
    }
    /// <summary>
    /// Stops the effect by hiding the light object; its tween keeps running.
    /// </summary>
    void EndBtnWareHouseAnimation()
    {
        BtnWarehouse.transform.Find("light").gameObject.SetActive(false);
    }
    private void PlayBtnWorkerAnimation()
    {
        var lightTran = BtnWorker.transform.Find("light");
        lightTran.DOLocalRotate(new Vector3(0, 0, -360), 5, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
    }
    /// <summary>
    /// Same as the warehouse version, for the worker button's light.
    /// </summary>
    void EndBtnWorkerAnimation()
    {
        BtnWorker.transform.Find("light").gameObject.SetActive(false);
    }
    #endregion

    #region 魔法的礼物动画效果
    /// <summary>
    /// Loops forever: the light bobs 5 units up, two gifts drift 5 units diagonally outward and
    /// down, and the third bobs up, each going out and back once a second.
    /// </summary>
    private void InitBtnMagicGiftAnimation()
    {
        var lightTran = BtnMagicGift.transform.Find("light");
        var gift0Tran = BtnMagicGift.transform.Find("gift0");
        var gift1Tran = BtnMagicGift.transform.Find("gift1");
        var gift2Tran = BtnMagicGift.transform.Find("gift2");
        lightTran.DOLocalMoveY(5, 1).SetRelative(true).SetLoops(-1, LoopType.Yoyo);

        gift0Tran.DOLocalMove(new Vector3(5, -5, 0), 1).SetRelative(true).SetLoops(-1, LoopType.Yoyo);
        gift1Tran.DOLocalMove(new Vector3(-5, -5, 0), 1).SetRelative(true).SetLoops(-1, LoopType.Yoyo);
        gift2Tran.DOLocalMoveY(5, 1).SetRelative(true).SetLoops(-1, LoopType.Yoyo);

    }
    #endregion
    #endregion
}
