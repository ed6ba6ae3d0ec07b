/*
 * Groups plant blocks that share one plant type and drives their common growth cycle. Each plot
 * registers here for an id. A touched plot advances only while it is still at the union's stage,
 * and once every plot has advanced, a timer runs for the configured growth time and then resets
 * the per-plot flags. _changeStage stays true from the timer's launch until its callback, and
 * plots ignore touches meanwhile. The union also tracks the blocks surrounding it, to show or hide
 * a fruit icon at its centre.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//植物种植联合区域
public class PlantUnionBlock
{
    #region 参数

    /// <summary>
    /// Id under which timers and stage events for this union are keyed.
    /// </summary>
    private int _unionId; //联合区域id
    private bool _growUp;
    private AutoConfig.ePlantType _plantType = AutoConfig.ePlantType.Invalid; //该区域的植物类型
    /// <summary>
    /// Sum of member block positions; dividing by the block count gives the centre.
    /// </summary>
    private Vector3 _midPosition;
    private AutoConfig.ePlantStage _plantStage; //该联合区域当前植物阶段
    /// <summary>
    /// Last plot id handed out; ids start at 1.
    /// </summary>
    private int _dirtId; //上级联合区域内的土地编号
    private bool _changeStage; //是否正在阶段切换
    private SceneFarmer _bindFarmer;
    /// <summary>
    /// Icon rented from the pool while shown; null when hidden.
    /// </summary>
    private PlantIcon _plantIcon;

    //加入该区域的所有植物区块
    private List<PlantBlock> _plantBlockList = new List<PlantBlock>();

    //联合区域内该阶段土地列表（key为土地id）
    private readonly Dictionary<int, DirtBlock> _dirtMap = new Dictionary<int, DirtBlock>();

    //联合区域内该阶段土地id列表（key为土地id，value为是否该阶段）
    private readonly Dictionary<int, bool> _dirtIdMap = new Dictionary<int, bool>();

    //联合区域包含的所有植物区块id
    private readonly List<int> _plantIdList = new List<int>();

    //联合区域所有植物地块相邻的地块（最后需要删除被植物占用的地块）
    private readonly List<int> _aroundBlockIdList = new List<int>();

    #endregion

    #region 方法

    public PlantUnionBlock(int id, AutoConfig.ePlantType plantType)
    {
        _unionId = id;
        _plantType = plantType;
    }

    //联合区域id
    public int GetUnionId()
    {
        return _unionId;
    }

    //联合区域植物类型
    public AutoConfig.ePlantType GetPlantType()
    {
        return _plantType;
    }

    //该联合区域当前植物阶段
    public AutoConfig.ePlantStage GetPlantStage()
    {
        return _plantStage;
    }

    //是否正在切换阶段
    public bool IsChangeStage()
    {
        return _changeStage;
    }

    //获取联合区域
    public List<int> GetPlantIdList()
    {
        return _plantIdList;
    }

    //联合区域的中心点
    public Vector3 GetMidPosition()
    {
        // Averages the summed positions, so blocks at x 0 and x 10 give a centre x of 5.
        return _midPosition / _plantBlockList.Count;
    }

    //添加植物区块
    public void AddPlantBlock(PlantBlock pb)
    {
        _plantBlockList.Add(pb);
        _plantIdList.Add(pb.GetIndex());
        // Adds to the running sum that GetMidPosition and the stage event divide by the count.
        _midPosition += pb.transform.position;

        //维护联合区域相邻块
        var plantBlockIndex = pb.GetIndex();
        _aroundBlockIdList.Add(plantBlockIndex - 1);
        _aroundBlockIdList.Add(plantBlockIndex + 1);
        _aroundBlockIdList.Add(plantBlockIndex - GlobalDefine.MapWidth);
        _aroundBlockIdList.Add(plantBlockIndex + GlobalDefine.MapWidth);
        // Removes member blocks from the neighbour list, so only outside blocks stay. Every copy
        // goes, as a block bordering two members was added once for each.
        for (var i = 0; i < _plantBlockList.Count; i++)
        {
            var tempPlantId = _plantBlockList[i].GetIndex();
            _aroundBlockIdList.RemoveAll(id => id == tempPlantId);
        }
    }

    //注册该阶段土地
    public void RegisterDirt(DirtBlock dirtBlock)
    {
        // Pre-increment hands out 1, 2, 3 and onward, so the sixteen plots of a block get
        // consecutive ids.
        var newDirtId = ++_dirtId;
        // If the id is already taken, the plot is left without id, union or stage.
        if (_dirtMap.Keys.Contains(newDirtId) || _dirtIdMap.Keys.Contains(newDirtId))
        {
            return;
        }

        dirtBlock.SetId(newDirtId);
        dirtBlock.SetPlantUnionBlock(this);

        _dirtMap.Add(newDirtId, dirtBlock);
        _dirtIdMap.Add(newDirtId, false);

        // New plots start at the union's current stage, which also loads their plant model.
        dirtBlock.SetPlantStage(_plantStage);
    }

    //触发土地阶段变更
    public void DirtStageChange(DirtBlock dirtBlock)
    {
        // Only plots still at the union's stage can advance, so a plot cannot run ahead of the
        // others.
        if (dirtBlock.GetPlantStage() != _plantStage)
        {
            return;
        }

        var id = dirtBlock.GetId();
        // A plot already flagged this stage is ignored until the flags are reset.
        if (_dirtIdMap[id])
        {
            return;
        }

        _dirtIdMap[id] = true;

        dirtBlock.OnDirtChange();

        // Once no plot is left unflagged, the union schedules its own stage change.
        if (!_dirtIdMap.ContainsValue(false))
        {
            PerparEnterNextUnionPlantStage();
        }
    }

    //准备进入下一联合区域阶段
    private void PerparEnterNextUnionPlantStage()
    {
        // The growth time comes from the first member block's plant type.
        var plantType = _plantBlockList[0].GetPlantType();
        var plantId = 0;
        if (!Singleton<PlantMgr>.Instance.GetPlantId(plantType, out plantId))
        {
            return;
        }

        if (!AutoConfig.Instance.o_config_plant_map.TryGetValue(plantId, out var plantCfg))
        {
            return;
        }

        // The wait depends on the stage being left: Empty uses sproutTime, Sprout uses LeafTime
        // and Leaf uses matureTime.
        var seconds = 0;
        switch (_plantStage)
        {
            case AutoConfig.ePlantStage.Empty:
            {
                seconds = plantCfg.sproutTime;
                break;
            }
            case AutoConfig.ePlantStage.Sprout:
            {
                seconds = plantCfg.LeafTime;
                break;
            }
            case AutoConfig.ePlantStage.Leaf:
            {
                seconds = plantCfg.matureTime;
                break;
            }
            case AutoConfig.ePlantStage.Mature:
            {
                // Leaving Mature needs no growth time.
                seconds = 0;
                break;
            }
        }

        var delayTime = TimeUtils.GetTimerDelay(seconds);
        // Listeners receive the union id, the delay and the union centre.
        Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.PlantChangeStage, _unionId, delayTime, _midPosition / _plantBlockList.Count);
        // Killing first leaves only one pending stage timer per union.
        Singleton<TimerManager>.Instance.Kill(eTimerName.PlantChangeStage, _unionId);
        Singleton<TimerManager>.Instance.Launch(eTimerName.PlantChangeStage, delayTime, 1, 1, _unionId, OnPlantChangeStage);
        // The stage advances now, and _changeStage blocks plot touches until OnPlantChangeStage
        // runs.
        _plantStage++;
        _changeStage = true;
    }

    //进入下一联合区域阶段
    private void OnPlantChangeStage(params object[] args)
    {
        _changeStage = false;
        // Cleared flags let each plot be advanced once more in the new stage.
        ResetDirtIdMap(); //重制土地状态

        // Stepping past Mature onto Count wraps the union back to Empty, matching the plots.
        if (_plantStage == AutoConfig.ePlantStage.Count)
        {
            _plantStage = AutoConfig.ePlantStage.Empty;
        }

        //抛出事件进行特效的播放
        Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.PlantChangeStageComplete, _unionId, _plantStage);
    }

    //重制土地状态
    private void ResetDirtIdMap()
    {
        var keys = _dirtIdMap.Keys.ToArray();
        foreach (var id in keys)
        {
            _dirtIdMap[id] = false;
        }
    }

    //恢复土地状态
    private void RecoverDirtIdMap()
    {
        var keys = _dirtIdMap.Keys.ToArray();
        foreach (var id in keys)
        {
            // Marks every plot as already advanced, so DirtStageChange ignores all of them.
            _dirtIdMap[id] = true;
        }
    }

    //设置绑定的农民
    public void SetBindFarmer(SceneFarmer farmer)
    {
        _bindFarmer = farmer;
    }

    //获取空置的土地
    public DirtBlock GetEmptyDirtBlock()
    {
        // Returns the first plot not yet advanced this stage, in dictionary enumeration order;
        // returns null when all are flagged.
        var dirtIdKvPair = _dirtIdMap.GetEnumerator();
        while (dirtIdKvPair.MoveNext())
        {
            if (!dirtIdKvPair.Current.Value)
            {
                return _dirtMap[dirtIdKvPair.Current.Key];
            }
        }

        return null;
    }

    public void ShowPlantIcon()
    {
        var blockIndex = GameUtils.GetBlockIndex();
        // The icon appears only when the player stands on a block that borders the union from
        // outside.
        if (!_aroundBlockIdList.Contains(blockIndex))
        {
            return;
        }

        // One icon at most; once rented, it is kept until hidden.
        if (_plantIcon != null)
        {
            return;
        }

        var plantId = 0;
        if (!Singleton<PlantMgr>.Instance.GetPlantId(_plantType, out plantId))
        {
            return;
        }

        AutoConfig.o_config_plant plantCfg;
        if (!AutoConfig.Instance.o_config_plant_map.TryGetValue(plantId, out plantCfg))
        {
            return;
        }

        var fruitId = plantCfg.fruit;
        var sprite = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.PlantIcon, fruitId.ToString());
        if (sprite == null)
        {
            return;
        }

        Pool pool;
        if (Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.PlantIcon, out pool))
        {
            _plantIcon = pool.RentObject<PlantIcon>();
            _plantIcon.icon.sprite = sprite;
            _plantIcon.icon.GetComponent<RectTransform>().sizeDelta = new Vector2(50f, 50f);
            var midPos = GetMidPosition();
            _plantIcon.SetWorldPosition(midPos);
            // The UI layer receives the union centre's screen position from the main camera.
            var screenPosition = Camera.main.WorldToScreenPoint(midPos);
            Singleton<UIManager>.Instance.AddLowerLayer(_plantIcon.transform, screenPosition);
        }
    }

    public void HidePlantIcon()
    {
        var blockIndex = GameUtils.GetBlockIndex();
        // Hiding is skipped while the player still stands on a surrounding block.
        if (_aroundBlockIdList.Contains(blockIndex))
        {
            return;
        }

        if (_plantIcon == null)
        {
            return;
        }

        Pool pool;
        if (Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.PlantIcon, out pool))
        {
            // The icon goes back to the pool for reuse.
            pool.GiveBackObject(_plantIcon);
            _plantIcon = null;
        }
    }

    //收获
    public void HarvestPlantBlock()
    {
        // Harvest applies only when the whole union is Mature; each ripe plot resets itself and
        // grants fruit.
        if (_plantStage != AutoConfig.ePlantStage.Mature)
        {
            return;
        }

        foreach (var dirtBlock in _dirtMap.Values)
        {
            if (dirtBlock.GetPlantStage() == AutoConfig.ePlantStage.Mature)
                dirtBlock.OnHarvest();
        }

        // The flags reset as at every stage change, so the whole field can be sown again.
        ResetDirtIdMap();
        _plantStage = AutoConfig.ePlantStage.Empty;
    }

    #endregion
}
