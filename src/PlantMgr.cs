/*
 * Builds a lookup from plant type to plant config id once at start and clears it at end. Other
 * code uses it to reach a type's plant config.
 */
using System.Collections.Generic;

//植物管理器
public class PlantMgr : Singleton<PlantMgr>
{
    private readonly Dictionary<AutoConfig.ePlantType, int> _plantTypeToIdMap = new Dictionary<AutoConfig.ePlantType, int>(); //植物类型对应的配置id

    public void OnStart()
    {
        foreach (var cfgInfo in AutoConfig.Instance.o_config_plant_map)
        {
            var cfgId = cfgInfo.Key;
            var cfg = cfgInfo.Value;
            // Dictionary.Add throws if two configs share a plantType, or if OnStart runs again
            // without OnEnd in between.
            _plantTypeToIdMap.Add(cfg.plantType, cfgId);
        }
    }

    public void OnEnd()
    {
        _plantTypeToIdMap.Clear();
    }

    public bool GetPlantId(AutoConfig.ePlantType plantType, out int id)
    {
        // Returns false with id 0 for any type that has no config, Invalid included.
        return _plantTypeToIdMap.TryGetValue(plantType, out id);
    }
}
