using System;
using System.Linq;
using FSG.MeshAnimator;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

// The world prefabs of assets/ (Resources/Block, prefab_*, plant_*, fish, vehicle, weapon, skin), loaded as the game loads
// them and read as templates (nothing wakes).
public class WorldPrefabTests : OnRepoAssets
{
    /// <summary>A prefab as the game loads it: Resources Block/ through LoadHelper, else the bundle read afresh.</summary>
    private static GameObject Load(string bundle, string name)
    {
        if (bundle == "Block")
        {
            return LoadHelper.LoadRes<GameObject>(bundle, name);
        }
        AssetBundleMgr.DisposeAsset(bundle);
        return AssetBundleMgr.LoadRes<GameObject>(bundle, name);
    }

    private static bool IsTrigger(Transform t) => t.GetComponent<BoxCollider>() is BoxCollider box && box.isTrigger;

    // Each prefab the code loads by a fixed name, with the component it casts or takes from the root (Block/<name> has
    // <name>Block).
    [Fact]
    public void EachNamedPrefab_HasTheComponentTheCodeTakes()
    {
        var named = new[] { "Grass", "Plant", "Tree", "Hennery", "CattleFarm", "Market", "Warehouse", "Bridge", "Transmit", "AD", "Game",
                "BlinkBox", "Empty", "Dirt" }.Select(n => ("Block", n, typeof(SceneBlock).Assembly.GetType(n + "Block")))
            .Concat(new[]
            {
                ("Block", "UnlockBlock", typeof(UnlockBlock)),
                ("prefab_player", "ScenePlayer", typeof(ScenePlayer)),
                ("prefab_player", "FishingBoat", typeof(FishingBoat)),
                ("prefab_role", "SceneFarmer", typeof(SceneFarmer)),
                ("prefab_role", "SceneGuideNpc", typeof(Animation)),
                ("prefab_animal", "Chicken", typeof(SceneAnimal)),
                ("prefab_animal", "Cattle", typeof(SceneAnimal)),
                ("prefab_animal", "Pig", typeof(Pig)),
            });
        Assert.All(named, n =>
        {
            var prefab = Load(n.Item1, n.Item2);
            Assert.True(prefab != null && prefab.GetComponent(n.Item3) != null, n.Item1 + "/" + n.Item2);
        });
    }

    // Every name a table row gives (plant stages, fish, trees and fruit, vehicles, weapons, skins) loads,
    // with what the code then needs from it.
    [Fact]
    public void EveryTableRow_FindsItsPrefab()
    {
        var cfg = AutoConfig.Instance;
        cfg.InitConfig();

        foreach (var plant in cfg.o_config_plant_map.Values)
        {
            foreach (var res in new[] { plant.sproutRes, plant.LeafRes, plant.matureRes })
            {
                // DirtBlock's bundle: the name without its last character, lower case.
                var stage = Load("plant_" + res.Substring(0, res.Length - 1).ToLower(), res);
                Assert.True(stage != null && stage.GetComponent<PlantBase>() != null, res);
                var animator = stage.GetComponent<MeshAnimator>();
                Assert.True(animator == null || animator.defaultAnimation == "grow", res + " plays grow first");
            }
            Assert.NotNull(Load(AssetBundlePath.PrefabFruit, plant.fruit.ToString()));
        }
        foreach (var fish in cfg.o_config_fish_map.Values)
        {
            var prefab = Load(AssetBundlePath.Fish, fish.resName);
            Assert.True(prefab != null && prefab.GetComponent<FishBase>() != null, fish.resName);
            Assert.True(prefab.GetComponentInChildren<BoxCollider>().CompareTag("Fish"), fish.resName + " collider tag");
        }
        foreach (var tree in cfg.o_config_tree_map.Values)
        {
            var prefab = Load(AssetBundlePath.PrefabTree, tree.resName);
            var fruits = prefab.transform.Find("Fruits");
            Assert.True(fruits.childCount > 0, tree.resName + " has fruit");
            Assert.All(Enumerable.Range(0, fruits.childCount), i => Assert.NotNull(fruits.GetChild(i).GetComponent<SkinnedMeshRenderer>()));
            Assert.NotNull(Load(AssetBundlePath.PrefabTree, tree.fruitName));
        }
        Assert.All(cfg.o_config_vehicleShop_map.Values, v => Assert.NotNull(Load(AssetBundlePath.Vehicle, v.vehicle)));
        Assert.All(cfg.o_config_weaponShop_map.Values, w => Assert.NotNull(Load(AssetBundlePath.Weapon, w.weapon)));
        Assert.All(cfg.o_config_skinShop_map.Values, s => Assert.NotNull(AssetBundleMgr.LoadRes<Material>(AssetBundlePath.Skin, s.skin)));

        // The boat takes one rod (with its Point) per fishing line, up to the line upgrade's top level.
        var lines = cfg.o_config_boat_map[3003];
        var rods = Load(AssetBundlePath.PrefabPlayer, "FishingBoat").transform.Find("Rods");
        Assert.True(rods.childCount >= lines.attr + lines.add * lines.cost.Length, "rods for every line");
        Assert.All(Enumerable.Range(0, rods.childCount), i => Assert.NotNull(rods.GetChild(i).Find("Point")));
    }

    // What the trigger and collision messages check: tags, trigger flags and bodies, and the children found by name.
    [Fact]
    public void TheWorkersAndTheBlocks_CarryWhatTheirMessagesCheck()
    {
        var player = Load(AssetBundlePath.PrefabPlayer, "ScenePlayer");
        Assert.True(player.CompareTag("Player") && player.GetComponent<CharacterController>() != null);
        Assert.NotNull(player.transform.Find("MainRole").GetComponent<SkinnedMeshRenderer>());
        foreach (var area in new[] { "SowArea", "WateringArea", "HarvestArea" })
        {
            var t = player.transform.Find(area);
            Assert.True(t.CompareTag("ActionArea") && IsTrigger(t) && !t.gameObject.activeSelf, area);
        }
        var farmer = Load(AssetBundlePath.PrefabRole, "SceneFarmer");
        Assert.True(farmer.CompareTag("Farmer") && farmer.GetComponent<NavMeshAgent>() != null && farmer.GetComponent<Rigidbody>() != null);
        Assert.True(farmer.transform.Find("ActionArea").CompareTag("ActionArea") && IsTrigger(farmer.transform.Find("ActionArea")));
        var boat = Load(AssetBundlePath.PrefabPlayer, "FishingBoat");
        Assert.True(boat.CompareTag("Player") && boat.GetComponent<Rigidbody>() != null && IsTrigger(boat.transform));

        foreach (var name in new[] { "Plant", "Tree", "Market", "Warehouse", "Transmit", "AD", "BlinkBox", "Dirt" })
        {
            Assert.True(IsTrigger(Load("Block", name).transform), name + " trigger");
        }
        Assert.NotNull(Load("Block", "Plant").transform.Find("Dirts"));
        var walls = Load("Block", "UnlockBlock").GetComponentInChildren<WallComponent>();
        Assert.False(walls.GetComponent<BoxCollider>().isTrigger);
        foreach (var name in new[] { "Warehouse", "BlinkBox" })
        {
            // The effect's parent is hidden again after it plays, so it must not be the block itself.
            var particle = Load("Block", name).GetComponentInChildren<ParticleSystem>(true);
            Assert.NotEqual(name, particle.transform.parent.name);
        }
    }
}
