/*
 * Keeps a map from ids to ornament block transforms and hides each block as it is registered. It
 * spawns an ornament by loading a prefab named after the id from the ornament asset bundle and
 * cloning it. The clone is handed to the world manager, and then its creation animation is played.
 * ClearAllBlock empties the map.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 装饰物管理器
/// </summary>
public class OrnamentMgr : Singleton<OrnamentMgr>
{
    /// <summary>
    /// 添加装饰物的预设体块
    /// </summary>
    public void AddOrnamentBlock(int id, Transform t)
    {
        t.gameObject.SetActive(false);
        // Dictionary.Add throws ArgumentException for an id that is already registered, so each id
        // can be added only once until ClearAllBlock runs.
        _ornamentBlockMap.Add(id, t);
    }

    /// <summary>
    /// 清理全部预设体块
    /// </summary>
    public void ClearAllBlock()
    {
        _ornamentBlockMap.Clear();
    }
    
    /// <summary>
    /// 添加装饰物
    /// </summary>
    public void SetOrnamentBlockActive(int id, bool active, bool isNew = true)
    {
        // 加载资源
        GameObject prefab = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.Ornament, id.ToString());
        // When the load returns null, nothing is spawned and the call does nothing.
        if (prefab != null)
        {
            // 克隆体
            GameObject go = Object.Instantiate(prefab);
            
            // world.addornament
            Singleton<WorldMgr>.Instance.AddOrnament(go.transform);
            
            // 播放创建动画
            Animator anim = go.GetComponent<Animator>();
            anim.Play("BlockCreate");
        }
    }

    /// <summary>
    /// 缓存字典
    /// </summary>
    private readonly Dictionary<int, Transform> _ornamentBlockMap = new Dictionary<int, Transform>();
}
