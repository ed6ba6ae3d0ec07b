/*
 * Each test object runs InitConfig on the shared AutoConfig.Instance in its constructor, so every
 * Fact starts from tables freshly read from the repository assets. The checks take ids stored in
 * one table and require them to be keys of another. They also check the prices and block types of
 * particular tutorial farm cells. BlockAt does the two-step lookup, farm cell to block row, for
 * both tests.
 */
using System.Globalization;
using System.Linq;
using Xunit;
using static AutoConfig;

// The 23 tables of bundle xml_config (assets/xml_config) as AutoConfig.InitConfig loads them, and the references between them.
public class ConfigTests : OnRepoAssets
{
    /// <summary>
    /// xUnit builds a new class instance for each Fact, so the constructor's InitConfig runs again
    /// before every test.
    /// </summary>
    private readonly AutoConfig _cfg = AutoConfig.Instance;

    public ConfigTests()
    {
        _cfg.InitConfig();
    }

    /// <summary>
    /// A farm cell index gives a _blockId, and that id gives the block row. A missing key in either
    /// dictionary throws, which fails the test.
    /// </summary>
    private o_config_block BlockAt(int index) => _cfg.o_config_block_map[_cfg.o_config_farm[index]._blockId];

    [Fact]
    public void EveryReferenceBetweenTablesResolves()
    {
        Assert.NotEmpty(_cfg.o_config_values_map); // the last table loaded, so every one before it loaded too
        Assert.All(_cfg.o_config_farm.Values, f => Assert.True(_cfg.o_config_block_map.ContainsKey(f._blockId), $"farm {f._index}"));
        var shop = _cfg.o_config_shop_map;
        Assert.All(_cfg.o_config_plant_map.Values, p => Assert.Contains(p.fruit, shop.Keys));
        // A tree row's id must also equal the integer value of its own treeType.
        Assert.All(_cfg.o_config_tree_map.Values, t => Assert.True(shop.ContainsKey(t.fruitId) && t.id == (int)t.treeType, $"tree {t.id}"));
        Assert.All(_cfg.o_config_market_map.Values.SelectMany(m => m.goods), g => Assert.Contains(g, shop.Keys));
        // Only the Vehicle, Skin, Weapon and Plant kinds are cross-checked; any other blink box
        // type passes through the default arm.
        Assert.All(_cfg.o_config_blinkBox_map.Values, b => Assert.True(b.blinkboxType switch
        {
            eBlinkBoxType.Vehicle => _cfg.o_config_vehicleShop_map.ContainsKey(b.blinkId),
            eBlinkBoxType.Skin => _cfg.o_config_skinShop_map.ContainsKey(b.blinkId),
            eBlinkBoxType.Weapon => _cfg.o_config_weaponShop_map.ContainsKey(b.blinkId),
            eBlinkBoxType.Plant => _cfg.o_config_plant_map.ContainsKey(b.blinkId),
            _ => true,
        }, $"blinkbox {b.id}"));
        Assert.All(_cfg.o_config_block_map.Values.Where(b => b.blockType == eBlockType.BlinkBox),
            b => Assert.Contains(b.blinkboxId, _cfg.o_config_blinkBox_map.Keys));
        // Each warehouse npcInfo _blockId is read as a farm cell index, and that cell must hold a
        // Plant block.
        Assert.All(_cfg.o_config_warehouse_map.Values.SelectMany(w => w.npcInfo), n => Assert.Equal(eBlockType.Plant, BlockAt(n._blockId).blockType));

        // Read again after LoadResArray took the whole bundle, on a device whose locale writes a decimal comma.
        Assert.Equal(23, AssetBundleMgr.LoadResArray<UnityEngine.TextAsset>(AssetBundlePath.XmlConfig).Length);
        // Setting the current culture to de-DE makes a comma the decimal separator. The second
        // InitConfig must still yield 0.5 and 1.5 rather than values misread under that culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        _cfg.InitConfig();
        Assert.Equal(0.5f, _cfg.o_config_boat_map[3001].add);
        Assert.Equal(1.5f, _cfg.o_config_fish_map[2].speed);
    }

    [Fact]
    public void TutorialCellsExistWithTheirTypes()
    {
        var farm = _cfg.o_config_farm;
        // Cells 461 and 462 cost nothing, while the cells listed below must each have a positive
        // price.
        Assert.Equal(0f, farm[461]._price);
        Assert.Equal(0f, farm[462]._price);
        Assert.Equal(eBlockType.Plant, BlockAt(462).blockType);
        Assert.All(new[] { 463, 464, 466, 372, 419, 325 }, i => Assert.True(farm[i]._price > 0, $"cell {i}"));
        Assert.Equal(eBlockType.Market, BlockAt(464).blockType);
        Assert.Equal(eBlockType.Warehouse, BlockAt(466).blockType);
        Assert.True(_cfg.o_config_warehouse_map.ContainsKey(466));
        Assert.Equal(eBlockType.Tree, BlockAt(325).blockType);
        Assert.Equal(eTreeType.Apple, BlockAt(325).treeType);
    }
}
