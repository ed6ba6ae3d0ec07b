/*
 * Derives the player's level from accumulated sData.Exp and the level table; each unlocked block
 * adds its configured exp, and the level is then recomputed and reported through RefreshLevel.
 */
using MEvent;
using UnityEngine;

public class LevelMgr : Singleton<LevelMgr>
{
    /// <summary>
    /// Holds a config level value, -1 until any threshold is met; GetLevel adds 1 and GetShowLevel
    /// adds 2.
    /// </summary>
    private int _level = -1;      //外部调用都是+1 避免了初始为1直接调用报错
    //一些势力范围没有开发出来就没有增加总的经验值
    //因为进入游戏到现在还会收到地块，需要Start方法开始
    public void OnStart()
    {
        RefreshLevel();
        Singleton<EventSystem>.Instance.Bind(eEventType.AddBlock, OnAddBlock);  //解锁木牌时回响应解锁成功的地块，并且判断是否需要处理等级和经验
    }

    /// <summary>
    /// 获取当前等级
    /// </summary>
    /// <returns></returns>
    public int GetLevel()
    {
        return _level + 1;
    }

    public int GetShowLevel()
    {
        return _level + 2;
    }

    /// <summary>
    /// 获取当前等级经验
    /// </summary>
    /// <returns></returns>
    public int GetCurrentLevelExp()
    {
        var storageData = Singleton<StorageMgr>.Instance.sData;
        // Progress within the level is Exp minus the previous level's cumulative allExp. Example:
        // previous allExp 100, Exp 130 gives 30. If either table entry is missing, the raw Exp is
        // returned.
        if (Singleton<AutoConfig>.Instance.o_config_level_map.TryGetValue(GetLevel(), out AutoConfig.o_config_level data)
            && Singleton<AutoConfig>.Instance.o_config_level_map.TryGetValue(GetLevel() - 1, out AutoConfig.o_config_level prv))
        {
            return storageData.Exp - prv.allExp;
        }
        return storageData.Exp;
    }

    /// <summary>
    /// 该等级需要的经验
    /// </summary>
    /// <returns></returns>
    public int GetLevelAllExp()
    {
        // The span of a level is the difference of cumulative totals. Example: 250 - 100 = 150. It
        // is the full allExp when there is no previous entry, and -1 when the current level is not
        // in the table.
        if (Singleton<AutoConfig>.Instance.o_config_level_map.TryGetValue(GetLevel(), out AutoConfig.o_config_level data))
        {
            if (Singleton<AutoConfig>.Instance.o_config_level_map.TryGetValue(GetLevel() - 1, out AutoConfig.o_config_level prv))
            {
                return data.allExp - prv.allExp;
            }
            return data.allExp;
        }
        return -1;
    }

    /// <summary>
    /// 可以根据场景3D场景的提示获取需要的经验值
    /// </summary>
    /// <param name="args"></param>
    private void OnAddBlock(params System.Object[] args)
    {
        var index = (int)args[0];
        // The index resolves to a farm entry, then to a block config; when either is missing, no
        // exp is added.
        if (!Singleton<AutoConfig>.Instance.o_config_farm.TryGetValue(index, out AutoConfig.sFarmConfig farm)) { return; }
        if (!Singleton<AutoConfig>.Instance.o_config_block_map.TryGetValue(farm._blockId, out AutoConfig.o_config_block block)) { return; }

        //增加经验值，然后刷新 如果升级成功，也会抛出一个升级成功的事件
        var storageData = Singleton<StorageMgr>.Instance.sData;
        storageData.Exp += block.exp;
        // The event argument is true only when the level rose.
        Singleton<EventSystem>.Instance.Fire(eEventType.RefreshLevel, RefreshLevel());
    }

    /// <summary>
    /// 判断是否升级成功
    /// </summary>
    /// <returns></returns>
    private bool RefreshLevel()
    {
        var storageData = Singleton<StorageMgr>.Instance.sData;
        var prev = _level;
        // _level ends as the level of the last entry, in enumeration order, whose allExp the Exp
        // reaches. When none is reached, _level keeps its earlier value.
        var enumerator = Singleton<AutoConfig>.Instance.o_config_level_map.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var pair = enumerator.Current;
            var data = pair.Value;

            if (storageData.Exp >= data.allExp)
            {
                _level = data.level;
            }
        }
        return _level > prev;
    }
}
