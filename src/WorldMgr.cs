/*
 * Singleton registry for the farm world. It holds scene blocks by grid index, the list of opened
 * indices, the player and world objects, saved unlock amounts per index, and groups of adjacent
 * plant blocks merged into PlantUnionBlock unions. CheckBlockWall and UnionPlantBlock treat
 * indices as row * GlobalDefine.MapWidth + col, so the blocks above and below differ by MapWidth
 * and the blocks left and right differ by one. InitData loads the unlock map from storage and
 * SaveData writes it back. OnEnd clears the scene references, unions and plant stage but keeps the
 * block map, open list and unlock map.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WorldMgr : Singleton<WorldMgr>
{
    /// <summary>
    /// Replaced wholesale by InitData; AddBlockLockMap keeps the first amount stored for an index.
    /// </summary>
    private Dictionary<int, float> _blockLockMap = new Dictionary<int, float>();
    /// <summary>
    /// May hold null values: AddBlock fills such a slot, and HasBlock treats it as absent while
    /// GetBlock still returns true for it.
    /// </summary>
    private readonly Dictionary<int, SceneBlock> _blockMap = new Dictionary<int, SceneBlock>();
    private readonly List<int> _openBlockList = new List<int>();
    private SceneWorld _world;
    private ScenePlayer _player;
    private readonly float EnhanceRange = 1.3f;
    private Vector2 _touchPoint;

    /// <summary>
    ///     联合ID生成器
    /// </summary>
    private int _unionIdRecord;

    /// <summary>
    ///     联合查找表
    /// </summary>
    private readonly Dictionary<int, int> _plantUnionSearchMap = new Dictionary<int, int>();

    /// <summary>
    ///     联合地块表
    /// </summary>
    private readonly Dictionary<int, PlantUnionBlock> _plantUnionBlockMap = new Dictionary<int, PlantUnionBlock>();
    /// <summary>
    /// Written only through SetCurrentPlantStage and by OnEnd, which resets it to Empty; the
    /// CurrentIs... checks read it back.
    /// </summary>
    private AutoConfig.ePlantStage _curPlantStage;

    public void InitData()
    {
        // Replaces the field with the stored dictionary, so it must run before any unlock-amount
        // lookups.
        _blockLockMap = Singleton<StorageMgr>.Instance.sData.BlockLockMap;
    }

    public void SaveData()
    {
        Singleton<StorageMgr>.Instance.sData.BlockLockMap = _blockLockMap;
    }

    public void OnEnd()
    {
        _world = null;
        _player = null;
        _unionIdRecord = 0;
        _plantUnionSearchMap.Clear();
        _plantUnionBlockMap.Clear();
        _curPlantStage = AutoConfig.ePlantStage.Empty;
    }

    /// <summary>
    ///     获取玩家
    /// </summary>
    public ScenePlayer GetPlayer()
    {
        return _player;
    }

    public void StrengthenFarmer()
    {
        if (_player == null)
        {
            return;
        }

        // Scales the player uniformly to 1.3; WeakenFarmer restores scale 1.
        _player.transform.localScale = Vector3.one * EnhanceRange;
    }

    public void WeakenFarmer()
    {
        if (_player == null)
        {
            return;
        }

        _player.transform.localScale = Vector3.one;
    }

    public float GetBlockLockMap(int index)
    {
        if (_blockLockMap.TryGetValue(index, out var data))
        {
            return data;
        }

        // 0 is also the answer for indices with no stored amount.
        return 0;
    }

    public void AddBlockLockMap(int index, float gold)
    {
        if (!_blockLockMap.ContainsKey(index))
        {
            _blockLockMap.Add(index, gold);
        }
    }

    /// <summary>
    ///     获取地图
    /// </summary>
    public Dictionary<int, SceneBlock> GetBlockMap()
    {
        return _blockMap;
    }

    public void SetWorld(SceneWorld world)
    {
        _world = world;
    }

    public void SetPlayer(ScenePlayer player)
    {
        _player = player;
    }

    public void TransmitPlayer(Vector3 position)
    {
        if (_player != null)
        {
            _player.transform.position = position;
        }
    }

    /// <summary>
    ///     区块是否存在
    /// </summary>
    public bool CheckBlockExist(int index)
    {
        return _openBlockList.Contains(index);
    }

    /// <summary>
    ///     区块是否有围墙
    /// </summary>
    public bool CheckBlockWall(int row, int col)
    {
        // Example: with a width W, row 2 col 3 maps to 2W + 3. Indices missing from the open list
        // and Market blocks both count as walled.
        var index = row * GlobalDefine.MapWidth + col;
        if (!CheckBlockExist(index))
        {
            return true;
        }

        if (_blockMap.TryGetValue(index, out var sceneBlock) &&
            sceneBlock.GetBlockType() == AutoConfig.eBlockType.Market)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    ///     获取区块
    /// </summary>
    public bool GetBlock(int index, out SceneBlock sceneBlock)
    {
        return _blockMap.TryGetValue(index, out sceneBlock);
    }

    public void AddBiology(Transform t, Vector3 position)
    {
        // Parents the object under the biology parent while keeping its local values, then sets
        // the world position explicitly.
        if (_world != null && _world.GetBlockParent() != null)
        {
            t.SetParent(_world.GetBiologyParent(), false);
            t.transform.position = position;
        }
    }

    public void AddOrnament(Transform t)
    {
        if (_world != null && _world.Ornament != null)
        {
            t.SetParent(_world.Ornament, false);
        }
    }

    public void AddOpenBlock(int index)
    {
        // Duplicates are ignored, so GetOpenBlockCount counts distinct indices.
        if (!_openBlockList.Contains(index))
        {
            _openBlockList.Add(index);
        }
    }

    public bool HasBlock(int index)
    {
        return _blockMap.TryGetValue(index, out var sceneBlock) && sceneBlock != null;
    }

    /// <summary>
    ///     添加地块
    /// </summary>
    public void AddBlock(int index, SceneBlock sceneBlock)
    {
        // An existing non-null block is kept and the new one is ignored; only a missing or null
        // slot is filled.
        if (!_blockMap.TryGetValue(index, out var data))
        {
            _blockMap.Add(index, sceneBlock);
        }
        else
        {
            if (data == null)
            {
                _blockMap[index] = sceneBlock;
            }
        }
    }

    public void RemoveBlock(int index)
    {
        _blockMap.Remove(index);
    }

    public int GetOpenBlockCount()
    {
        return _openBlockList.Count;
    }

    public List<int> GetOpenBlockList()
    {
        return _openBlockList;
    }

    public bool HasOpenBlock(int index)
    {
        return _openBlockList.Contains(index);
    }
    
    /// <summary>
    /// 获取联合地块
    /// </summary>
    public bool GetPlantUnionBlockById(int index, out PlantUnionBlock plantUnionBlock)
    {
        // Resolves in two steps: index to union id through the search map, then id to the union
        // object.
        if (!_plantUnionSearchMap.TryGetValue(index, out var id))
        {
            plantUnionBlock = null;
            return false;
        }
        return _plantUnionBlockMap.TryGetValue(id, out plantUnionBlock);
    }

    /// <summary>
    ///     获取联合地块
    /// </summary>
    public bool GetPlantUnionBlock(int unionId, out PlantUnionBlock plantUnionBlock)
    {
        return _plantUnionBlockMap.TryGetValue(unionId, out plantUnionBlock);
    }

    /// <summary>
    ///     获取所有联合地块
    /// </summary>
    public PlantUnionBlock[] GetAllPlantUnionBlock()
    {
        // Returns a snapshot array, so callers can iterate over it while unions are added.
        return _plantUnionBlockMap.Values.ToArray();
    }

    /// <summary>
    ///     联合地块
    /// </summary>
    public void UnionPlantBlock(int index)
    {
        // 已经存在
        if (_plantUnionSearchMap.ContainsKey(index))
        {
            return;
        }

        // Neighbours are tried in the order index + MapWidth, index - MapWidth, left, right; the
        // first hit decides the union, and two different neighbouring unions are not merged.
        var id = -1;
        // 向上下左右查找
        if (_plantUnionSearchMap.TryGetValue(index + GlobalDefine.MapWidth, out id) ||
            _plantUnionSearchMap.TryGetValue(index - GlobalDefine.MapWidth, out id) ||
            _plantUnionSearchMap.TryGetValue(index - 1, out id) ||
            _plantUnionSearchMap.TryGetValue(index + 1, out id))
        {
            // The index is recorded in the search map even if the union or block lookups below
            // fail.
            _plantUnionSearchMap.Add(index, id);
            if (_plantUnionBlockMap.TryGetValue(id, out var plantUnionBlock))
            {
                if (_blockMap.TryGetValue(index, out var sceneBlock))
                {
                    // The block at this index must be a PlantBlock, otherwise the cast throws
                    // InvalidCastException.
                    var plantBlock = (PlantBlock)sceneBlock;
                    plantUnionBlock.AddPlantBlock(plantBlock);
                }
            }
        }
        else // 创建一个新的联合地块
        {
            if (_blockMap.TryGetValue(index, out var sceneBlock))
            {
                var plantBlock = (PlantBlock)sceneBlock;
                // The new union takes its plant type from this first block; neighbours that join
                // later are not checked against it here.
                var plantUnionBlock = new PlantUnionBlock(_unionIdRecord++, plantBlock.GetPlantType());
                plantUnionBlock.AddPlantBlock(plantBlock);
                _plantUnionBlockMap.Add(plantUnionBlock.GetUnionId(), plantUnionBlock);
                _plantUnionSearchMap.Add(index, plantUnionBlock.GetUnionId());
            }
        }
    }

    /// <summary>
    ///     是否是相同的地块
    /// </summary>
    public bool CheckUnionBlock(int id, int otherId)
    {
        // A block never matches itself; both ids must name plant blocks, and the result compares
        // their block types.
        if (id == otherId)
        {
            return false;
        }

        if (!_blockMap.TryGetValue(id, out var sceneBlock) || !sceneBlock.IsPlantBlock())
        {
            return false;
        }

        if (!_blockMap.TryGetValue(otherId, out var otherSceneBlock) || !otherSceneBlock.IsPlantBlock())
        {
            return false;
        }

        return sceneBlock.GetBlockType() == otherSceneBlock.GetBlockType();
    }

    /// <summary>
    /// 获取当前植物状态
    /// </summary>
    public AutoConfig.ePlantStage GetCurrentPlantStage()
    {
        return _curPlantStage;
    }

    /// <summary>
    /// 设置当前植物状态
    /// </summary>
    public void SetCurrentPlantStage(AutoConfig.ePlantStage plantStage)
    {
        _curPlantStage = plantStage;
    }

    /// <summary>
    ///     获取未解锁地块价格
    /// </summary>
    public List<float> GetUnBlockPirce()
    {
        var worldBlockInfo = GetBlockMap();
        var priceList = new List<float>();
        foreach (var blockInfo in worldBlockInfo)
        {
            // Only UnlockBlock entries with a non-negative index and a positive block id count.
            if (blockInfo.Value is UnlockBlock && blockInfo.Value.GetIndex() > -1 &&
                blockInfo.Value.GetBlockId() > 0)
            {
                var unlockBlock = (UnlockBlock)blockInfo.Value;
                var price = unlockBlock.GetOriPrice();
                priceList.Add(price);
            }
        }

        // Sorted ascending, so the cheapest original price comes first.
        priceList.Sort();
        return priceList;
    }

    /// <summary>
    /// 是否是收获状态
    /// </summary>
    public bool CurrentIsHarverstState()
    {
        var plantState = WorldMgr.Instance.GetCurrentPlantStage();
        return AutoConfig.ePlantStage.Mature == plantState;
    }

    /// <summary>
    /// 是否是播种状态
    /// </summary>
    public bool CurrentIsSowState()
    {
        var plantState = WorldMgr.Instance.GetCurrentPlantStage();
        return plantState == AutoConfig.ePlantStage.Empty;
    }

    /// <summary>
    /// 是否是浇水状态1
    /// </summary>
    public bool CurrentIsWater1State()
    {
        var plantState = WorldMgr.Instance.GetCurrentPlantStage();
        return AutoConfig.ePlantStage.Sprout == plantState;
    }

    /// <summary>
    /// 是否是浇水状态2
    /// </summary>
    public bool CurrentIsWater2State()
    {
        var plantState = WorldMgr.Instance.GetCurrentPlantStage();
        return AutoConfig.ePlantStage.Leaf == plantState;
    }

    /// <summary>
    /// 获取植物按钮条件
    /// </summary>
    public string GetPlantStateIcon(AutoConfig.ePlantStage plantStage)
    {
        // Sprout and Leaf share the water icon; any stage not listed returns an empty string.
        var unionStateIcon = "";
        switch (plantStage)
        {
            case AutoConfig.ePlantStage.Empty:
                unionStateIcon = "sow";
                break;
            case AutoConfig.ePlantStage.Sprout:
                unionStateIcon = "water";
                break;
            case AutoConfig.ePlantStage.Leaf:
                unionStateIcon = "water";
                break;
            case AutoConfig.ePlantStage.Mature:
                unionStateIcon = "harvest";
                break;
        }

        return unionStateIcon;
    }

    /// <summary>
    /// 神秘屋奖励
    /// </summary>
    public int GetMagicGiftReward()
    {
        var openBlockCount = GetOpenBlockCount();
        // When no priced unlock blocks remain, the reward is a fixed 10000.
        if (GetUnBlockPirce().Count() <= 0)
        {
            return 10000;
        }

        // Counts below 16 match no tier and leave basePrice at 0, so the reward is 0.
        var basePrice = 0f;
        if (openBlockCount >= 16 && openBlockCount <= 40)
        {
            basePrice = Random.Range(1.21f, 2.2f) * 3000;
        }
        else if (openBlockCount >= 41 && openBlockCount <= 90)
        {
            // Example: 50 open blocks falls in this tier, which gives 4040 to 6800 before
            // flooring.
            basePrice = Random.Range(1.01f, 1.7f) * 4000;
        }
        else if (openBlockCount >= 91 && openBlockCount <= 130)
        {
            basePrice = Random.Range(0.91f, 1.50f) * 12000;
        }
        else if (openBlockCount >= 131 && openBlockCount <= 180)
        {
            basePrice = Random.Range(0.75f, 1.05f) * 106000;
        }
        else if (openBlockCount >= 181 && openBlockCount <= 240)
        {
            basePrice = Random.Range(0.55f, 0.75f) * 249000;
        }
        else if (openBlockCount >= 241)
        {
            // Random.Range with floats includes both ends, so this tier spans 172320 to 233350.
            basePrice = Random.Range(0.480f, 0.650f) * 359000;
        }

        return Mathf.FloorToInt(basePrice);
    }
}
