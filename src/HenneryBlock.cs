/*
 * Spawns one chicken prefab when the block initialises and registers it with the world manager at
 * the block's x and z, 1.3 units up. If the prefab fails to load, nothing is spawned.
 */
using UnityEngine;

//加载了的养鸡区域
public class HenneryBlock : SceneBlock
{
    protected override void SetBlockType()
    {
        _blockType = AutoConfig.eBlockType.Hennery;
    }

    protected override void InitBlock()
    {
        var prefab = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabAnimal, "Chicken");
        if (prefab == null)
        {
            return;
        }

        var obj = Object.Instantiate(prefab);
        var bornPos = new Vector3(transform.position.x, 1.3f, transform.position.z);
        Singleton<WorldMgr>.Instance.AddBiology(obj.transform, bornPos);
    }
}
