/*
 * Spawns one cattle prefab when the block initialises and registers it with the world manager at
 * the block's x and z, 1.2 units up. If the prefab fails to load, nothing is spawned.
 */
using UnityEngine;

//加载了的畜牧区域
public class CattleFarmBlock : SceneBlock
{
    protected override void SetBlockType()
    {
        _blockType = AutoConfig.eBlockType.CattleFarm;
    }

    protected override void InitBlock()
    {
        var prefab = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabAnimal, "Cattle");
        if (prefab == null)
        {
            return;
        }

        var obj = Object.Instantiate(prefab);
        var bornPos = new Vector3(transform.position.x, 1.2f, transform.position.z);
        Singleton<WorldMgr>.Instance.AddBiology(obj.transform, bornPos);
    }
}
