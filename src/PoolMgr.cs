using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One Pool per row of the pool table (AutoConfig.o_config_pool_map), keyed by ePoolName.
/// </summary>
public class PoolMgr : Singleton<PoolMgr>
{
    private readonly Dictionary<AutoConfig.ePoolName, Pool> _pools = new Dictionary<AutoConfig.ePoolName, Pool>();

    /// <summary>
    /// Builds the pools. Run again (LogicManager.OnStart after a fish trip), it keeps each pool whose
    /// prefab is still the one its row loads, with the instances parked in it. A row whose prefab
    /// cannot be loaded gets no new pool.
    /// </summary>
    public void OnStart()
    {
        foreach (var config in Singleton<AutoConfig>.Instance.o_config_pool_map.Values)
        {
            var prefab = AssetBundleMgr.LoadRes<GameObject>(config.resBundle, config.resName);
            if (prefab == null)
            {
                Debug.LogErrorFormat("[PoolMgr:OnStart] no prefab {0} in {1}", config.resName, config.resBundle);
                continue;
            }
            if (_pools.TryGetValue(config.name, out var pool) && pool.Prefab == prefab)
            {
                continue;
            }
            _pools[config.name] = new Pool(prefab);
        }
    }

    public bool GetPool(AutoConfig.ePoolName name, out Pool pool)
    {
        return _pools.TryGetValue(name, out pool);
    }
}
