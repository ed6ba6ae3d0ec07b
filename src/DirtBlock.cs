/*
 * Handles one plot of farmland inside a plant union. When a player's or farmer's action area
 * touches the plot, the plot asks its union to advance it, and the union calls OnDirtChange. That
 * call moves the plot on one stage, pays out fruit when the cycle wraps back to Empty, and reloads
 * the plant model for the new stage. _triggerNpcId carries who touched the plot from the trigger
 * through to the payout, and every model reload clears it.
 */
using UnityEngine;

//农田上的土地
public class DirtBlock : MonoBehaviour
{
    /// <summary>
    /// Bounds the fruit-drop loops in OnDirtChange, so each payout spawns exactly one visible fruit
    /// whatever harvestCnt is.
    /// </summary>
    private readonly int DropItem = 1; //最多掉落一个物品

    private int _id; //土地的编号
    private PlantUnionBlock _plantUnionBlock; //种植联合区域
    private PlantBase _plant; //实例化的植物
    private AutoConfig.ePlantStage _plantStage; //植物阶段
    /// <summary>
    /// -1 means no farmer, which the payout branch treats as the player; any other value is the
    /// SceneFarmer id from the last trigger.
    /// </summary>
    private int _triggerNpcId = -1;

    private void OnTriggerStay(Collider other)
    {
        // While the union waits on its stage timer, touches are ignored so no plot advances twice
        // within one stage.
        if (_plantUnionBlock.IsChangeStage())
        {
            return;
        }

        // The ActionArea collider is a child of the actor, so the actor's tag and SceneFarmer
        // component are read from the parent.
        if (other.CompareTag("ActionArea") && other.transform.parent != null)
        {
            if (other.transform.parent.CompareTag("Farmer"))
            {
                // Recorded before DirtStageChange so that OnDirtChange knows which farmer to
                // credit.
                _triggerNpcId = other.transform.parent.GetComponent<SceneFarmer>().GetId();
            }
            else
            {
                _triggerNpcId = -1;
            }

            //触发土地更换
            _plantUnionBlock.DirtStageChange(this);
        }
    }

    public int GetId()
    {
        return _id;
    }

    public AutoConfig.ePlantStage GetPlantStage()
    {
        return _plantStage;
    }

    //设置种植联合区域
    public void SetPlantUnionBlock(PlantUnionBlock block)
    {
        _plantUnionBlock = block;
    }

    //设置当前土地编号
    public void SetId(int id)
    {
        _id = id;
    }

    //设置植物阶段
    public void SetPlantStage(AutoConfig.ePlantStage plantStage)
    {
        _plantStage = plantStage;
        // Changing the stage always rebuilds the visible plant.
        LoadPlantRes();
    }

    //触发水果收获
    public void OnHarvest()
    {
        // Emptying first makes the LoadPlantRes call below find no model name, so the old plant is
        // removed and nothing replaces it.
        _plantStage = AutoConfig.ePlantStage.Empty;

        var cfg = AutoConfig.Instance;
        var plantType = _plantUnionBlock.GetPlantType();
        var plantId = 0;
        // A plant type with no configured id, or an id with no config, ends the harvest with the
        // plot already Empty and no fruit granted.
        if (!Singleton<PlantMgr>.Instance.GetPlantId(plantType, out plantId))
        {
            return;
        }

        if (!cfg.o_config_plant_map.TryGetValue(plantId, out var plantCfg))
        {
            return;
        }

        // The integer Random.Range excludes its upper bound, so +1 makes harvestMax reachable; min
        // 2 and max 4 gives 2, 3 or 4.
        var harvestCnt = Random.Range(plantCfg.harvestMin, plantCfg.harvestMax + 1);
        Singleton<MoneyMgr>.Instance.AddItem(plantCfg.fruit, harvestCnt);

        LoadPlantRes();
    }

    //土地更换
    public void OnDirtChange()
    {
        // Advances one stage; stepping onto Count means the cycle is finished, and the plot wraps
        // to Empty with a payout.
        _plantStage++;

        if (_plantStage == AutoConfig.ePlantStage.Count)
        {
            _plantStage = AutoConfig.ePlantStage.Empty;

            var cfg = AutoConfig.Instance;
            var plantType = _plantUnionBlock.GetPlantType();
            var plantId = 0;
            if (!Singleton<PlantMgr>.Instance.GetPlantId(plantType, out plantId))
            {
                return;
            }

            if (cfg.o_config_plant_map.TryGetValue(plantId, out var plantCfg))
            {
                var harvestCnt = Random.Range(plantCfg.harvestMin, plantCfg.harvestMax + 1);

                // Player payout goes straight into MoneyMgr, and the dropped fruit is only a
                // visual with no farmer set.
                if (_triggerNpcId == -1) //玩家收获
                {
                    Singleton<MoneyMgr>.Instance.AddItem(plantCfg.fruit, harvestCnt);

                    var itemCfgId = plantCfg.fruit;
                    var fruitRes = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabFruit, itemCfgId.ToString());
                    for (var i = 0; i < DropItem; i++)
                    {
                        var fruit = Instantiate(fruitRes).AddComponent<Fruit>();
                        fruit.transform.SetParent(transform, false);
                        // A random offset in the unit sphere raised by 2, so the fruit appears
                        // between 1 and 3 units above the plot.
                        var vec = Random.insideUnitSphere;
                        vec.y += 2f;
                        fruit.transform.localPosition = vec;
                        fruit.transform.eulerAngles = new Vector3(60f, 0f, 0f);
                        fruit.OnInit(itemCfgId);
                    }
                }
                else //农夫收获
                {
                    // When the farmer lookup fails, the fruit is still spawned but no items are
                    // added.
                    SceneFarmer farmer;
                    if (Singleton<FarmerMgr>.Instance.GetFarmer(_triggerNpcId, out farmer))
                    {
                        farmer.AddItem(plantCfg.fruit, harvestCnt);
                    }

                    var itemCfgId = plantCfg.fruit;
                    var fruitRes = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabFruit, itemCfgId.ToString());
                    for (var i = 0; i < DropItem; i++)
                    {
                        var fruit = Instantiate(fruitRes).AddComponent<Fruit>();
                        fruit.transform.SetParent(transform, false);
                        var vec = Random.insideUnitSphere;
                        vec.y += 2f;
                        fruit.transform.localPosition = vec;
                        fruit.transform.eulerAngles = new Vector3(60f, 0f, 0f);
                        fruit.OnInit(itemCfgId);
                        fruit.SetSceneFarmer(farmer);
                    }
                }
            }

            // The leaf effect plays only when the cycle wraps, even if the plant config lookup
            // above failed.
            var leafRes = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabEffect, "Leaf");
            if (leafRes != null)
            {
                var fx = Instantiate(leafRes);
                fx.transform.SetParent(transform, false);
                fx.transform.localPosition = new Vector3(0f, 2f, 0f);
            }
        }

        // Runs on every stage change, wrap or not, and clears _triggerNpcId.
        LoadPlantRes();
    }

    //加载植物
    public void LoadPlantRes()
    {
        // Clearing here means a later touch without a fresh farmer match counts as the player's.
        _triggerNpcId = -1;
        if (_plant != null)
        {
            Destroy(_plant.gameObject);
        }

        var plantName = GetPlantName();
        // An empty name means the stage has no model, or the plant config was not found.
        if (plantName == "")
        {
            return;
        }

        // Strips the final character of the prefab name to build the asset bundle name, so Tree1
        // is loaded from bundle plant_tree.
        var keyName = plantName.Substring(0, plantName.Length - 1); //Tree1（去掉最后一位数字）
        var assetBundleName = string.Format("plant_{0}", keyName.ToLower());
        var res = AssetBundleMgr.LoadRes<GameObject>(assetBundleName, GetPlantName());
        if (res == null)
        {
            return;
        }

        var plant = Instantiate(res);
        _plant = plant.GetComponent<PlantBase>();
        _plant.transform.SetParent(transform, false);
        _plant.transform.localPosition = new Vector3(0f, 1.3f, 0f);
        // Yaw is 180 plus or minus 60, so plants face somewhere between 120 and 240 degrees for a
        // varied look.
        _plant.transform.eulerAngles = new Vector3(0f, Random.Range(-60f, 60f) + 180f, 0f);
    }

    //通过类型和阶段来获取植物预设名
    private string GetPlantName()
    {
        var plantName = "";
        var cfg = AutoConfig.Instance;
        var plantType = _plantUnionBlock.GetPlantType();
        var plantId = 0;
        if (!Singleton<PlantMgr>.Instance.GetPlantId(plantType, out plantId))
        {
            return plantName;
        }

        if (!cfg.o_config_plant_map.TryGetValue(plantId, out var plantCfg))
        {
            return plantName;
        }

        // Stages without a case, such as Empty, leave the name empty, so no model is loaded.
        switch (_plantStage)
        {
            case AutoConfig.ePlantStage.Sprout:
            {
                plantName = plantCfg.sproutRes;
                break;
            }
            case AutoConfig.ePlantStage.Leaf:
            {
                plantName = plantCfg.LeafRes;
                break;
            }
            case AutoConfig.ePlantStage.Mature:
            {
                plantName = plantCfg.matureRes;
                break;
            }
        }

        return plantName;
    }
}
