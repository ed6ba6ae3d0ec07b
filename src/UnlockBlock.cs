using UnityEngine;

public class UnlockBlock : SceneBlock
{
    [SerializeField]
    private WallComponent Walls;
    [SerializeField]
    private TextMesh textNum;
    [SerializeField]
    private Transform unLock;
    [SerializeField]
    private Transform godObj;

    private float _priceNum;
    private float _originalPrice;

    private bool _reduceFlag = false;
    private int _soundFlag = 0;
    
    protected override void OnAwake()
    {
        base.OnAwake();
        Walls.SetParent(this);
    }

    protected override void SetBlockType()
    {
        _blockType = AutoConfig.eBlockType.Unlock;
    }

    protected override void InitBlock()
    {
    }

    /// <summary>
    /// Drains the price in whole steps while _reduceFlag is set: below 4 the step is the floored
    /// price but at least 1, otherwise a hundredth rounded up with a floor of 4. A price of 950
    /// drains 10 per tick, a price of 3.5 drains 3 and then 1.
    /// </summary>
    private void FixedUpdate()
    {
        MoneyMgr moneyMgr = Singleton<MoneyMgr>.Instance;
        int step;
        if (_priceNum < 4)
        {
            step = Mathf.Max(1, Mathf.FloorToInt(_priceNum));
        }
        else
        {
            step = Mathf.CeilToInt(_priceNum / 100);
            step = Mathf.Max(4, step);
        }
        // The step is charged only when ConsumeGold accepts it, so with too little gold the price
        // stays where it is.
        if (_reduceFlag && _priceNum > 0 && moneyMgr.ConsumeGold(step))
        {
            _priceNum -= step;
            // Plays the open sound on the first paid step and then once every 21 paid steps.
            if (--_soundFlag < 0)
            {
                _soundFlag = 20;
                Singleton<AudioMgr>.Instance.PlayOneSound("blockOpen", 1f);
            }
        }
        // Once the price reaches zero the event, the record log and the level report run, and the
        // script is disabled, so no later FixedUpdate runs them again.
        if (_priceNum <= 0)
        {
            Singleton<AudioMgr>.Instance.PlayOneSound("blockAdd", 1f);
            Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.AddBlock, _index);
            StartCoroutine(Farm.NetRequest.GameNetMgr.SendPlayerRecordLog(new PlayerRecord(PlayerPrefs.GetInt(StorageMgr.USER_ID), 
                                                                             _blockId, ((int)_blockType), -1)));
            TalkingDataSDK.OnLevelPass(StorageMgr.GetUserName(), "BlockId_" + _blockId.ToString() + "_BlockType_" + ((int)_blockType).ToString());
            enabled = false;
        }
    }

    void Update()
    {
        // While draining, the label follows the falling price every frame.
        if (_reduceFlag)
        {
            textNum.text =  MathUtils.GetShowNum(_priceNum);
        }
    }
    public float GetPriceNum()
    {
        return _priceNum;
    }

    public float GetOriPrice()
    {
        return _originalPrice;
    }

    /// <summary>
    /// A block whose level is above the shown level displays its level instead of the price.
    /// </summary>
    public void RefreshBlock()
    {
        if (IsUnLockLevel())
        {
            unLock.gameObject.SetActive(true);
            godObj.gameObject.SetActive(false);
            textNum.text = string.Format("lv:{0}", _level);
        }
        else
        {
            unLock.gameObject.SetActive(false);
            godObj.gameObject.SetActive(true);
            textNum.text = MathUtils.GetShowNum(_priceNum);
        }
    }
    
    private int _level = 0;
    public void SetLevel(int level)
    {
        _level = level;
    }
    
    /// <summary>
    /// Resets both the original and the remaining price to num.
    /// </summary>
    public void SetInitTextNum(float num)
    {
        _originalPrice = num;
        _priceNum = num;
        textNum.text = MathUtils.GetShowNum(_priceNum);
    }

    public void SetReduceFlag(bool flag)
    {
        _reduceFlag = flag;
    }    
    
    public bool IsUnLockLevel()
    {
        return _level > Singleton<LevelMgr>.Instance.GetShowLevel();
    }

}
