/*
 * Loads the game's configuration tables from XML text assets into integer-keyed dictionaries, one
 * per table, and declares the record types and enums those tables use. InitConfig runs one loader
 * per table in a fixed sequence. Each loader gets a parsed document from XmlLoader, walks the
 * children of its "root" element in document order, turns each child's attributes into one record
 * and adds it under its id, index, key or blockIndex. Numbers are parsed with the invariant
 * culture, and whole-number fields are truncated from float. Every map stays null until InitConfig
 * has run, and a completed second call replaces all of them with new dictionaries.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class AutoConfig : Singleton<AutoConfig>
{
    // key = index
    public IDictionary<int, sFarmConfig> o_config_farm;
    /// <summary>
    /// These maps are public and assignable, so any code can replace or edit a table. Records
    /// stored as class instances are shared references, so changing a field on a looked-up record
    /// changes the stored entry. Struct records are copied on every read.
    /// </summary>
    public IDictionary<int, o_config_animal> o_config_animal_map;
    public IDictionary<int, o_config_block> o_config_block_map;
    public IDictionary<int, o_config_boat> o_config_boat_map;
    public IDictionary<int, o_config_diamondShop> o_config_diamondShop_map;
    public IDictionary<int, o_config_fish> o_config_fish_map;
    public IDictionary<int, o_config_goldShop> o_config_goldShop_map;
    public IDictionary<int, o_config_level> o_config_level_map;
    public IDictionary<int, o_config_market> o_config_market_map;
    public IDictionary<int, o_config_plant> o_config_plant_map;
    public IDictionary<int, o_config_pool> o_config_pool_map;
    public IDictionary<int, o_config_shop> o_config_shop_map;
    public IDictionary<int, o_config_skinShop> o_config_skinShop_map;
    public IDictionary<int, o_config_task> o_config_task_map;
    public IDictionary<int, o_config_tree> o_config_tree_map;
    public IDictionary<int, o_config_vehicleShop> o_config_vehicleShop_map;
    public IDictionary<int, o_config_warehouse> o_config_warehouse_map;
    public IDictionary<int, o_config_weaponShop> o_config_weaponShop_map;
    public IDictionary<int, o_config_dailyReward> o_config_dailyReward_map;
    public IDictionary<int, o_config_blinkBox> o_config_blinkBox_map;
    public IDictionary<int, o_config_pig> o_config_pig_map;
    public IDictionary<int, o_config_npcsayings> o_config_npcsayings_map;
    public IDictionary<int, o_config_values> o_config_values_map;

    /// <summary>
    /// Must run before any map is read. All 23 loaders take the same base path. An exception from
    /// one loader stops the sequence: loaders already run have replaced their maps, and later maps
    /// keep their previous contents, which are null on the first call. No loader reads another
    /// table, so the order only decides which maps are already filled when a failure occurs.
    /// </summary>
    public void InitConfig()
    {
        string xmlConfigPath = AssetBundlePath.XmlConfig;
        init_config_farm(xmlConfigPath);
        init_config_animal(xmlConfigPath);
        init_config_block(xmlConfigPath);
        init_config_boat(xmlConfigPath);
        init_config_diamondShop(xmlConfigPath);
        init_config_fish(xmlConfigPath);
        init_config_goldShop(xmlConfigPath);
        init_config_level(xmlConfigPath);
        init_config_market(xmlConfigPath);
        init_config_plant(xmlConfigPath);
        init_config_pool(xmlConfigPath);
        init_config_shop(xmlConfigPath);
        init_config_skinShop(xmlConfigPath);
        init_config_task(xmlConfigPath);
        init_config_tree(xmlConfigPath);
        init_config_vehicleShop(xmlConfigPath);
        init_config_warehouse(xmlConfigPath);
        init_config_weaponShop(xmlConfigPath);
        init_config_dailyReward(xmlConfigPath);
        init_config_blinkbox(xmlConfigPath);
        init_config_pig(xmlConfigPath);
        init_config_npcsayings(xmlConfigPath);
        init_config_values(xmlConfigPath);
    }
    /// <summary>
    /// Fetches the TextAsset with the given name under the path and wraps its text in a
    /// StringReader, so XmlReader parses an in-memory string rather than a file. The name is the
    /// table's asset name, such as "farm". Malformed XML makes Load throw XmlException. The whole
    /// document is returned, and each caller selects its own "root" element.
    /// </summary>
    private XmlDocument XmlLoader(string path, string name)
    {
        XmlReader reader = XmlReader.Create(new StringReader(AssetBundleMgr.LoadRes<TextAsset>(path, name).text));
        XmlDocument XmlDoc = new XmlDocument();
        XmlDoc.Load(reader);
        return XmlDoc;
    }
    /// <summary>
    /// Farm records are immutable sFarmConfig structs built in one constructor call. For example,
    /// index="5" row="1" column="2" price="12.5" blockId="3" becomes sFarmConfig(5, 1, 2, 12.5f,
    /// 3), stored under key 5.
    /// </summary>
    private void init_config_farm(string path)
    {
        o_config_farm = new Dictionary<int, sFarmConfig>();
        // SelectSingleNode("root") matches only a document element named exactly "root". If the
        // document element has another name, it returns null and the next line throws
        // NullReferenceException. This precondition holds for every loader below.
        XmlNode root = XmlLoader(path, "farm").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        // Every child of root is treated as a record. An element without one of the read
        // attributes makes the indexer return null, and .Value then throws. A non-element child
        // has null Attributes. A root with no children leaves the map empty.
        while (node != null)
        {
            // Whole numbers go through float.Parse and an (int) cast, which truncates toward zero:
            // "3.9" gives 3 and "-1.5" gives -1. The invariant culture makes the period the
            // decimal separator on every device locale. The cast does not check the int range.
            sFarmConfig config = new sFarmConfig((int)float.Parse(node.Attributes["index"].Value, CultureInfo.InvariantCulture),
                (int)float.Parse(node.Attributes["row"].Value, CultureInfo.InvariantCulture),
                (int)float.Parse(node.Attributes["column"].Value, CultureInfo.InvariantCulture),
                float.Parse(node.Attributes["price"].Value, CultureInfo.InvariantCulture),
                (int)float.Parse(node.Attributes["blockId"].Value, CultureInfo.InvariantCulture));
            // Dictionary.Add throws ArgumentException on a repeated key, so each index must be
            // unique within the asset. A repeat stops this loader and, through InitConfig, all
            // later ones.
            o_config_farm.Add(config._index, config);
            // Moving to the next sibling keeps document order. NextSibling returns null after the
            // last child, which ends the loop.
            node = node.NextSibling;
        }
    }
    /// <summary>
    /// Each animal record is keyed by id. The four stage times and the two drop fields are
    /// truncated to int. The three Res strings are stored unparsed.
    /// </summary>
    private void init_config_animal(string path)
    {
        o_config_animal_map = new Dictionary<int, o_config_animal>();
        XmlNode root = XmlLoader(path, "animal").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            // A new instance for every element means no two map entries share an object.
            o_config_animal o_config = new o_config_animal();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            o_config.name = node.Attributes["name"].Value;
            o_config.childTime = (int)float.Parse(node.Attributes["childTime"].Value, CultureInfo.InvariantCulture);
            o_config.youthTime = (int)float.Parse(node.Attributes["youthTime"].Value, CultureInfo.InvariantCulture);
            o_config.adultTime = (int)float.Parse(node.Attributes["adultTime"].Value, CultureInfo.InvariantCulture);
            o_config.breedTime = (int)float.Parse(node.Attributes["breedTime"].Value, CultureInfo.InvariantCulture);
            o_config.childRes = node.Attributes["childRes"].Value;
            o_config.youthRes = node.Attributes["youthRes"].Value;
            o_config.adultRes = node.Attributes["adultRes"].Value;
            o_config.dropItem = (int)float.Parse(node.Attributes["dropItem"].Value, CultureInfo.InvariantCulture);
            o_config.dropNum = (int)float.Parse(node.Attributes["dropNum"].Value, CultureInfo.InvariantCulture);
            o_config_animal_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    private void init_config_block(string path)
    {
        o_config_block_map = new Dictionary<int, o_config_block>();
        XmlNode root = XmlLoader(path, "block").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_block o_config = new o_config_block();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            o_config.condition = (int)float.Parse(node.Attributes["condition"].Value, CultureInfo.InvariantCulture);
            o_config.level = (int)float.Parse(node.Attributes["level"].Value, CultureInfo.InvariantCulture);
            // Casting an int to an enum is not validated. blockType="20" yields an eBlockType with
            // no named member, and "-1" yields Empty. The same applies to every enum cast in these
            // loaders.
            o_config.blockType = (eBlockType)(int)float.Parse(node.Attributes["blockType"].Value, CultureInfo.InvariantCulture);
            o_config.plantType = (ePlantType)(int)float.Parse(node.Attributes["plantType"].Value, CultureInfo.InvariantCulture);
            o_config.treeType = (eTreeType)(int)float.Parse(node.Attributes["treeType"].Value, CultureInfo.InvariantCulture);
            o_config.ADType = (eADType)(int)float.Parse(node.Attributes["ADType"].Value, CultureInfo.InvariantCulture);
            o_config.exp = (int)float.Parse(node.Attributes["exp"].Value, CultureInfo.InvariantCulture);
            // The attribute read here is "BlindboxID". XML attribute names are case-sensitive, so
            // the asset must use exactly this spelling even though the field is named blinkboxId.
            o_config.blinkboxId = (int)float.Parse(node.Attributes["BlindboxID"].Value, CultureInfo.InvariantCulture);
            o_config_block_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    private void init_config_boat(string path)
    {
        o_config_boat_map = new Dictionary<int, o_config_boat>();
        XmlNode root = XmlLoader(path, "boat").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_boat o_config = new o_config_boat();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            o_config.name = node.Attributes["name"].Value;
            // The cost format is "coinType,num" pairs separated by semicolons. For example,
            // "0,100;1,5" becomes [(Gold, 100), (Diamond, 5)], one array slot per semicolon part.
            // An empty attribute or a trailing semicolon produces an empty part, and
            // float.Parse("") throws FormatException.
            string[] costStr = node.Attributes["cost"].Value.Split(';');
            o_config.cost = new sBoatInfo[costStr.Length];
            for (int i = 0; i < costStr.Length; i++)
            {
                // Each pair needs at least two comma parts. Parts beyond the second are ignored,
                // and a part without a comma throws IndexOutOfRangeException on itemStr[1].
                string[] itemStr = costStr[i].Split(',');
                o_config.cost[i] = new sBoatInfo((eCoinType)(int)float.Parse(itemStr[0], CultureInfo.InvariantCulture),
                    (int)float.Parse(itemStr[1], CultureInfo.InvariantCulture));
            }
            // attr and add keep their fractions as floats, unlike the truncated int fields.
            o_config.attr = float.Parse(node.Attributes["attr"].Value, CultureInfo.InvariantCulture);
            o_config.add = float.Parse(node.Attributes["add"].Value, CultureInfo.InvariantCulture);
            o_config_boat_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    /// <summary>
    /// Diamond shop price is a float, so "0.99" keeps its fraction. The diamond amount is truncated
    /// to int.
    /// </summary>
    private void init_config_diamondShop(string path)
    {
        o_config_diamondShop_map = new Dictionary<int, o_config_diamondShop>();
        XmlNode root = XmlLoader(path, "diamondShop").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_diamondShop o_config = new o_config_diamondShop();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            o_config.coinType = (eCoinType)(int)float.Parse(node.Attributes["coinType"].Value, CultureInfo.InvariantCulture);
            o_config.price = float.Parse(node.Attributes["price"].Value, CultureInfo.InvariantCulture);
            o_config.diamond = (int)float.Parse(node.Attributes["diamond"].Value, CultureInfo.InvariantCulture);
            o_config.icon = node.Attributes["icon"].Value;
            // adRemainingCount is not read from the XML and always starts at 0. Reloading resets
            // any runtime count, because new instances replace the old ones.
            o_config.adRemainingCount = 0;
            o_config_diamondShop_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    /// <summary>
    /// Fish speed, hookSpeed and hook stay floats. capacity and price are truncated to int.
    /// </summary>
    private void init_config_fish(string path)
    {
        o_config_fish_map = new Dictionary<int, o_config_fish>();
        XmlNode root = XmlLoader(path, "fish").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_fish o_config = new o_config_fish();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            o_config.name = node.Attributes["name"].Value;
            o_config.speed = float.Parse(node.Attributes["speed"].Value, CultureInfo.InvariantCulture);
            o_config.hookSpeed = float.Parse(node.Attributes["hookSpeed"].Value, CultureInfo.InvariantCulture);
            o_config.hook = float.Parse(node.Attributes["hook"].Value, CultureInfo.InvariantCulture);
            o_config.capacity = (int)float.Parse(node.Attributes["capacity"].Value, CultureInfo.InvariantCulture);
            o_config.price = (int)float.Parse(node.Attributes["price"].Value, CultureInfo.InvariantCulture);
            o_config.resName = node.Attributes["resName"].Value;
            o_config_fish_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    /// <summary>
    /// Gold shop records match diamond shop records without adRemainingCount, and the gold amount
    /// is truncated to int.
    /// </summary>
    private void init_config_goldShop(string path)
    {
        o_config_goldShop_map = new Dictionary<int, o_config_goldShop>();
        XmlNode root = XmlLoader(path, "goldShop").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_goldShop o_config = new o_config_goldShop();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            o_config.coinType = (eCoinType)(int)float.Parse(node.Attributes["coinType"].Value, CultureInfo.InvariantCulture);
            o_config.price = float.Parse(node.Attributes["price"].Value, CultureInfo.InvariantCulture);
            o_config.gold = (int)float.Parse(node.Attributes["gold"].Value, CultureInfo.InvariantCulture);
            o_config.icon = node.Attributes["icon"].Value;
            o_config_goldShop_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    /// <summary>
    /// Keyed by id, not by level. A lookup by level number only finds the right record where id and
    /// level hold the same value.
    /// </summary>
    private void init_config_level(string path)
    {
        o_config_level_map = new Dictionary<int, o_config_level>();
        XmlNode root = XmlLoader(path, "level").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_level o_config = new o_config_level();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            o_config.level = (int)float.Parse(node.Attributes["level"].Value, CultureInfo.InvariantCulture);
            o_config.allExp = (int)float.Parse(node.Attributes["allExp"].Value, CultureInfo.InvariantCulture);
            o_config_level_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    private void init_config_market(string path)
    {
        o_config_market_map = new Dictionary<int, o_config_market>();
        XmlNode root = XmlLoader(path, "market").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_market o_config = new o_config_market();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            // goods is a semicolon list of ids, for example "3;5;8" becomes [3, 5, 8]. Each part
            // is truncated separately. An empty attribute throws FormatException on its single
            // empty part.
            string[] goodsStr = node.Attributes["goods"].Value.Split(';');
            o_config.goods = new int[goodsStr.Length];
            for (int i = 0; i < goodsStr.Length; i++)
            {
                o_config.goods[i] = (int)float.Parse(goodsStr[i], CultureInfo.InvariantCulture);
            }
            o_config_market_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    /// <summary>
    /// Plant timings and harvest bounds are truncated ints, stored as given. The three Res strings
    /// are stored unparsed.
    /// </summary>
    private void init_config_plant(string path)
    {
        o_config_plant_map = new Dictionary<int, o_config_plant>();
        XmlNode root = XmlLoader(path, "plant").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_plant o_config = new o_config_plant();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            o_config.name = node.Attributes["name"].Value;
            o_config.plantType = (ePlantType)(int)float.Parse(node.Attributes["plantType"].Value, CultureInfo.InvariantCulture);
            o_config.sproutTime = (int)float.Parse(node.Attributes["sproutTime"].Value, CultureInfo.InvariantCulture);
            // The "LeafTime" and "LeafRes" attributes start with a capital L and must match that
            // case in the asset.
            o_config.LeafTime = (int)float.Parse(node.Attributes["LeafTime"].Value, CultureInfo.InvariantCulture);
            o_config.matureTime = (int)float.Parse(node.Attributes["matureTime"].Value, CultureInfo.InvariantCulture);
            o_config.harvestMin = (int)float.Parse(node.Attributes["harvestMin"].Value, CultureInfo.InvariantCulture);
            o_config.harvestMax = (int)float.Parse(node.Attributes["harvestMax"].Value, CultureInfo.InvariantCulture);
            o_config.sproutRes = node.Attributes["sproutRes"].Value;
            o_config.LeafRes = node.Attributes["LeafRes"].Value;
            o_config.matureRes = node.Attributes["matureRes"].Value;
            o_config.fruit = (int)float.Parse(node.Attributes["fruit"].Value, CultureInfo.InvariantCulture);
            o_config_plant_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    private void init_config_pool(string path)
    {
        o_config_pool_map = new Dictionary<int, o_config_pool>();
        XmlNode root = XmlLoader(path, "pool").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_pool o_config = new o_config_pool();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            // The "name" attribute holds a number that is cast to ePoolName, so "1" gives CoinObj
            // and "0" gives ItemIcon.
            o_config.name = (ePoolName)(int)float.Parse(node.Attributes["name"].Value, CultureInfo.InvariantCulture);
            o_config.resBundle = node.Attributes["resBundle"].Value;
            o_config.resName = node.Attributes["resName"].Value;
            o_config_pool_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    /// <summary>
    /// Here price is an int, so "9.5" is stored as 9. The other shop tables keep price as a float.
    /// </summary>
    private void init_config_shop(string path)
    {
        o_config_shop_map = new Dictionary<int, o_config_shop>();
        XmlNode root = XmlLoader(path, "shop").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_shop o_config = new o_config_shop();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            o_config.type = (eItemType)(int)float.Parse(node.Attributes["type"].Value, CultureInfo.InvariantCulture);
            o_config.name = node.Attributes["name"].Value;
            o_config.price = (int)float.Parse(node.Attributes["price"].Value, CultureInfo.InvariantCulture);
            o_config.res = node.Attributes["res"].Value;
            o_config_shop_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    /// <summary>
    /// Skin shop records carry the same coin type, float price and zero adRemainingCount as the
    /// vehicle and weapon shops. The name, skin and icon strings are stored unparsed.
    /// </summary>
    private void init_config_skinShop(string path)
    {
        o_config_skinShop_map = new Dictionary<int, o_config_skinShop>();
        XmlNode root = XmlLoader(path, "skinShop").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_skinShop o_config = new o_config_skinShop();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            o_config.coinType = (eCoinType)(int)float.Parse(node.Attributes["coinType"].Value, CultureInfo.InvariantCulture);
            o_config.price = float.Parse(node.Attributes["price"].Value, CultureInfo.InvariantCulture);
            o_config.name = node.Attributes["name"].Value;
            o_config.skin = node.Attributes["skin"].Value;
            o_config.unlockIcon = node.Attributes["unlockIcon"].Value;
            o_config.icon = node.Attributes["icon"].Value;
            o_config.adRemainingCount = 0;
            o_config_skinShop_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    private void init_config_task(string path)
    {
        o_config_task_map = new Dictionary<int, o_config_task>();
        XmlNode root = XmlLoader(path, "task").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_task o_config = new o_config_task();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            o_config.type = (eTaskType)(int)float.Parse(node.Attributes["type"].Value, CultureInfo.InvariantCulture);
            // param is a semicolon list of ints, for example "10;20" becomes [10, 20]. Its length
            // follows the attribute, not the task type.
            string[] paramsStr = node.Attributes["param"].Value.Split(';');
            o_config.param = new int[paramsStr.Length];
            for (int i = 0; i < paramsStr.Length; i++)
            {
                o_config.param[i] = (int)float.Parse(paramsStr[i], CultureInfo.InvariantCulture);
            }
            // reward uses "itemId,itemNum" pairs separated by semicolons. For example, "0,100;1,5"
            // becomes sItemInfo(0, 100) and sItemInfo(1, 5). Extra comma parts are ignored, and a
            // part with fewer than two throws.
            string[] rewardStr = node.Attributes["reward"].Value.Split(';');
            o_config.reward = new sItemInfo[rewardStr.Length];
            for (int i = 0; i < rewardStr.Length; i++)
            {
                string[] itemStr = rewardStr[i].Split(',');
                o_config.reward[i] = new sItemInfo((int)float.Parse(itemStr[0], CultureInfo.InvariantCulture), (int)float.Parse(itemStr[1], CultureInfo.InvariantCulture));
            }
            o_config.content = node.Attributes["content"].Value;
            // nextTaskId is stored as given. Nothing here checks that it names a loaded task.
            o_config.nextTaskId = (int)float.Parse(node.Attributes["nextTaskId"].Value, CultureInfo.InvariantCulture);
            o_config_task_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    /// <summary>
    /// Tree records keep name, resName and fruitName as strings. fruitId and recoverTime are
    /// truncated to int.
    /// </summary>
    private void init_config_tree(string path)
    {
        o_config_tree_map = new Dictionary<int, o_config_tree>();
        XmlNode root = XmlLoader(path, "tree").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_tree o_config = new o_config_tree();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            o_config.treeType = (eTreeType)(int)float.Parse(node.Attributes["treeType"].Value, CultureInfo.InvariantCulture);
            o_config.name = node.Attributes["name"].Value;
            o_config.resName = node.Attributes["resName"].Value;
            o_config.fruitName = node.Attributes["fruitName"].Value;
            o_config.fruitId = (int)float.Parse(node.Attributes["fruitId"].Value, CultureInfo.InvariantCulture);
            o_config.recoverTime = (int)float.Parse(node.Attributes["recoverTime"].Value, CultureInfo.InvariantCulture);
            o_config_tree_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    /// <summary>
    /// Vehicle shop records add driveAni to the fields shared with the skin and weapon shops.
    /// adRemainingCount again starts at 0.
    /// </summary>
    private void init_config_vehicleShop(string path)
    {
        o_config_vehicleShop_map = new Dictionary<int, o_config_vehicleShop>();
        XmlNode root = XmlLoader(path, "vehicleShop").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_vehicleShop o_config = new o_config_vehicleShop();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            o_config.coinType = (eCoinType)(int)float.Parse(node.Attributes["coinType"].Value, CultureInfo.InvariantCulture);
            o_config.price = float.Parse(node.Attributes["price"].Value, CultureInfo.InvariantCulture);
            o_config.name = node.Attributes["name"].Value;
            o_config.vehicle = node.Attributes["vehicle"].Value;
            o_config.unlockIcon = node.Attributes["unlockIcon"].Value;
            o_config.icon = node.Attributes["icon"].Value;
            o_config.driveAni = node.Attributes["driveAni"].Value;
            o_config.adRemainingCount = 0;
            o_config_vehicleShop_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    private void init_config_warehouse(string path)
    {
        o_config_warehouse_map = new Dictionary<int, o_config_warehouse>();
        XmlNode root = XmlLoader(path, "warehouse").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_warehouse o_config = new o_config_warehouse();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            // Each semicolon part must hold five comma fields in the order price, upgradePrice,
            // blockId, addSpeed, maxLevel. For example, "100,50,3,0.5,10" becomes sNpcInfo(100,
            // 50, 3, 0.5f, 10). Only addSpeed keeps its fraction. A part with fewer than five
            // fields throws IndexOutOfRangeException.
            string[] npcInfoStr = node.Attributes["npcInfo"].Value.Split(';');
            o_config.npcInfo = new sNpcInfo[npcInfoStr.Length];
            for (int i = 0; i < npcInfoStr.Length; i++)
            {
                string[] npcInfo = npcInfoStr[i].Split(',');
                o_config.npcInfo[i] = new sNpcInfo((int)float.Parse(npcInfo[0], CultureInfo.InvariantCulture),
                    (int)float.Parse(npcInfo[1], CultureInfo.InvariantCulture),
                    (int)float.Parse(npcInfo[2], CultureInfo.InvariantCulture),
                    float.Parse(npcInfo[3], CultureInfo.InvariantCulture), (int)float.Parse(npcInfo[4], CultureInfo.InvariantCulture));
            }
            // Storage entries are "id,type" pairs separated by semicolons. The type is cast to
            // eItemType, so "2,1" becomes (2, eItemType.Corn).
            string[] storageInfosStr = node.Attributes["storageInfos"].Value.Split(';');
            o_config.storageInfos = new sWarehouseStorage[storageInfosStr.Length];
            for (int i = 0; i < storageInfosStr.Length; i++)
            {
                string[] storageInfo = storageInfosStr[i].Split(',');
                o_config.storageInfos[i] = new sWarehouseStorage((int)float.Parse(storageInfo[0], CultureInfo.InvariantCulture),
                    (eItemType)(int)float.Parse(storageInfo[1], CultureInfo.InvariantCulture));
            }
            // upgradeGold is split on commas, not semicolons, and the parts are kept as unparsed
            // strings: "100,200,400" becomes ["100", "200", "400"]. An empty attribute yields a
            // list with one empty string and no exception, because nothing is parsed here.
            string[] upgradeGoldStr = node.Attributes["upgradeGold"].Value.Split(',');
            o_config.upgradeGold = new List<string>();
            for (int i = 0; i < upgradeGoldStr.Length; i++)
            {
                o_config.upgradeGold.Add(upgradeGoldStr[i]);
            }
            // capacity and upgradeCapacity are truncated to int like the other whole-number
            // fields.
            o_config.capacity = (int)float.Parse(node.Attributes["capacity"].Value, CultureInfo.InvariantCulture);
            o_config.upgradeCapacity = (int)float.Parse(node.Attributes["upgradeCapacity"].Value, CultureInfo.InvariantCulture);
            o_config_warehouse_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    /// <summary>
    /// Weapon shop records follow the skin shop layout, with a weapon string in place of skin.
    /// adRemainingCount starts at 0.
    /// </summary>
    private void init_config_weaponShop(string path)
    {
        o_config_weaponShop_map = new Dictionary<int, o_config_weaponShop>();
        XmlNode root = XmlLoader(path, "weaponShop").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_weaponShop o_config = new o_config_weaponShop();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            o_config.coinType = (eCoinType)(int)float.Parse(node.Attributes["coinType"].Value, CultureInfo.InvariantCulture);
            o_config.price = float.Parse(node.Attributes["price"].Value, CultureInfo.InvariantCulture);
            o_config.name = node.Attributes["name"].Value;
            o_config.weapon = node.Attributes["weapon"].Value;
            o_config.unlockIcon = node.Attributes["unlockIcon"].Value;
            o_config.icon = node.Attributes["icon"].Value;
            o_config.adRemainingCount = 0;
            o_config_weaponShop_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    private void init_config_dailyReward(string path)
    {
        o_config_dailyReward_map = new Dictionary<int, o_config_dailyReward>();
        XmlNode root = XmlLoader(path, "dailyReward").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_dailyReward o_config = new o_config_dailyReward();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            // The XML attribute is "type", and its value is cast to eDailyRewardType, whose named
            // members start at 1. "1" gives Gold, and "0" gives no named member.
            o_config.dailyRewardType = (eDailyRewardType)(int)float.Parse(node.Attributes["type"].Value, CultureInfo.InvariantCulture);
            o_config.day = (int)float.Parse(node.Attributes["day"].Value, CultureInfo.InvariantCulture);
            o_config.name = node.Attributes["name"].Value;
            o_config.num = (int)float.Parse(node.Attributes["num"].Value, CultureInfo.InvariantCulture);
            // sign is not read from the XML and always starts false. A reload clears any runtime
            // value set on the old instances.
            o_config.sign = false;
            o_config_dailyReward_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    private void init_config_blinkbox(string path)
    {
        o_config_blinkBox_map = new Dictionary<int, o_config_blinkBox>();
        // The asset name is lowercase "blinkbox", while the map and record type use blinkBox. The
        // asset name must match exactly.
        XmlNode root = XmlLoader(path, "blinkbox").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_blinkBox o_config = new o_config_blinkBox();
            o_config.id = (int)float.Parse(node.Attributes["id"].Value, CultureInfo.InvariantCulture);
            // blinkboxType is cast to eBlinkBoxType, which also starts at 1. blinkId, num and
            // state are truncated ints.
            o_config.blinkboxType = (eBlinkBoxType)(int)float.Parse(node.Attributes["blinkboxType"].Value, CultureInfo.InvariantCulture);
            o_config.blinkId = (int)float.Parse(node.Attributes["blinkId"].Value, CultureInfo.InvariantCulture);
            o_config.num = (int)float.Parse(node.Attributes["num"].Value, CultureInfo.InvariantCulture);
            o_config.state = (int)float.Parse(node.Attributes["state"].Value, CultureInfo.InvariantCulture);
            o_config_blinkBox_map.Add(o_config.id, o_config);
            node = node.NextSibling;
        }
    }
    private void init_config_pig(string path)
    {
        o_config_pig_map = new Dictionary<int, o_config_pig>();
        XmlNode root = XmlLoader(path, "pig").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_pig o_config = new o_config_pig();
            o_config.blockIndex = (int)float.Parse(node.Attributes["blockIndex"].Value, CultureInfo.InvariantCulture);
            o_config.num = (int)float.Parse(node.Attributes["num"].Value, CultureInfo.InvariantCulture);
            // Keyed by blockIndex, so the asset can hold only one pig record per block index. A
            // second record with the same index throws on Add.
            o_config_pig_map.Add(o_config.blockIndex, o_config);
            node = node.NextSibling;
        }
    }
    private void init_config_npcsayings(string path)
    {
        o_config_npcsayings_map = new Dictionary<int, o_config_npcsayings>();
        XmlNode root = XmlLoader(path, "npcsayings").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_npcsayings o_config = new o_config_npcsayings();
            o_config.blockIndex = (int)float.Parse(node.Attributes["blockIndex"].Value, CultureInfo.InvariantCulture);
            o_config.content = node.Attributes["content"].Value;
            o_config.time = (int)float.Parse(node.Attributes["time"].Value, CultureInfo.InvariantCulture);
            // Keyed by blockIndex, so only one saying per block index can load. A repeated index
            // throws rather than adding a second saying.
            o_config_npcsayings_map.Add(o_config.blockIndex, o_config);
            node = node.NextSibling;
        }
    }
    private void init_config_values(string path)
    {
        o_config_values_map = new Dictionary<int, o_config_values>();
        XmlNode root = XmlLoader(path, "values").SelectSingleNode("root");
        XmlNode node = root.FirstChild;
        while (node != null)
        {
            o_config_values o_config = new o_config_values();
            o_config.key = (int)float.Parse(node.Attributes["key"].Value, CultureInfo.InvariantCulture);
            // value stays a raw string, so readers convert it themselves. key and time are
            // truncated ints, and key is the map key.
            o_config.value = node.Attributes["value"].Value;
            o_config.time = (int)float.Parse(node.Attributes["time"].Value, CultureInfo.InvariantCulture);
            o_config_values_map.Add(o_config.key, o_config);
            node = node.NextSibling;
        }
    }

    /// <summary>
    /// A mutable record filled field by field in init_config_animal. Its times and drop counts are
    /// whole numbers after truncation.
    /// </summary>
    public class o_config_animal
    {
        public int id;
        public string name;
        public int childTime;
        public int youthTime;
        public int adultTime;
        public int breedTime;
        public string childRes;
        public string youthRes;
        public string adultRes;
        public int dropItem;
        public int dropNum;
    }
    /// <summary>
    /// A mutable record filled in init_config_block. Its enum fields may hold unnamed values,
    /// because the casts are unchecked.
    /// </summary>
    public class o_config_block
    {
        public int id;
        public int condition;
        public int level;
        public eBlockType blockType;
        public ePlantType plantType;
        public eTreeType treeType;
        public eADType ADType;
        public int exp;
        public int blinkboxId;
    }
    /// <summary>
    /// Fields are readonly and set only by the constructor. Map reads return copies, so an entry
    /// cannot change after loading.
    /// </summary>
    public struct sFarmConfig
    {
        public readonly int _index;
        public readonly int _row;
        public readonly int _column;
        public readonly float _price;
        public readonly int _blockId;

        public sFarmConfig(int index, int row, int column, float price, int blockId)
        {
            _index = index;
            _row = row;
            _column = column;
            _price = price;
            _blockId = blockId;
        }
    }
    /// <summary>
    /// cost holds one sBoatInfo per semicolon part of the XML cost attribute, in document order.
    /// </summary>
    public class o_config_boat
    {
        public int id;
        public string name;
        public sBoatInfo[] cost;
        public float attr;
        public float add;
    }
    /// <summary>
    /// An immutable pair of an id and an eItemType, built from one "id,type" part of a warehouse
    /// storageInfos attribute.
    /// </summary>
    public struct sWarehouseStorage
    {
        public readonly int _id;
        public readonly eItemType _type;

        public sWarehouseStorage(int id, eItemType type)
        {
            _id = id;
            _type = type;
        }
    }
    /// <summary>
    /// An immutable pair of item id and count, built from one "itemId,itemNum" part of a task
    /// reward attribute.
    /// </summary>
    public struct sItemInfo
    {
        public readonly int _itemId;
        public readonly int _itemNum;

        public sItemInfo(int itemId, int itemNum)
        {
            _itemId = itemId;
            _itemNum = itemNum;
        }
    }
    /// <summary>
    /// adRemainingCount is the only field not taken from the XML, and it is zeroed at load.
    /// </summary>
    public class o_config_diamondShop
    {
        public int id;
        public eCoinType coinType;
        public float price;
        public int diamond;
        public string icon;
        public int adRemainingCount;
    }
    public class o_config_fish
    {
        public int id;
        public string name;
        public float speed;
        public float hookSpeed;
        public float hook;
        public int capacity;
        public int price;
        public string resName;
    }
    public class o_config_goldShop
    {
        public int id;
        public eCoinType coinType;
        public float price;
        public int gold;
        public string icon;
    }
    /// <summary>
    /// The level number and its allExp value are separate from id, which is the map key.
    /// </summary>
    public class o_config_level
    {
        public int id;
        public int level;
        public int allExp;
    }
    /// <summary>
    /// goods keeps the order of the semicolon list in the XML.
    /// </summary>
    public class o_config_market
    {
        public int id;
        public int[] goods;
    }
    public class o_config_plant
    {
        public int id;
        public string name;
        public ePlantType plantType;
        public int sproutTime;
        public int LeafTime;
        public int matureTime;
        public int harvestMin;
        public int harvestMax;
        public string sproutRes;
        public string LeafRes;
        public string matureRes;
        public int fruit;
    }
    /// <summary>
    /// name is an ePoolName read as a number. resBundle and resName are stored as plain strings.
    /// </summary>
    public class o_config_pool
    {
        public int id;
        public ePoolName name;
        public string resBundle;
        public string resName;
    }
    public class o_config_shop
    {
        public int id;
        public eItemType type;
        public string name;
        public int price;
        public string res;
    }
    /// <summary>
    /// The five readonly fields are filled positionally from one warehouse npcInfo part. Only
    /// _addSpeed is a float.
    /// </summary>
    public struct sNpcInfo
    {
        public readonly int _price;
        public readonly int _upgradePrice;
        public readonly int _blockId;
        public readonly float _addSpeed;
        public readonly int _maxLevel;

        public sNpcInfo(int price, int upgradePrice, int blockId, float addSpeed, int maxLevel)
        {
            _price = price;
            _upgradePrice = upgradePrice;
            _blockId = blockId;
            _addSpeed = addSpeed;
            _maxLevel = maxLevel;
        }
    }
    public class o_config_skinShop
    {
        public int id;
        public eCoinType coinType;
        public float price;
        public string name;
        public string skin;
        public string unlockIcon;
        public string icon;
        public int adRemainingCount;
    }
    /// <summary>
    /// param and reward have as many entries as their semicolon lists, and neither is empty,
    /// because an empty attribute throws during load.
    /// </summary>
    public class o_config_task
    {
        public int id;
        public eTaskType type;
        public int[] param;
        public sItemInfo[] reward;
        public string content;
        public int nextTaskId;
    }
    public class o_config_tree
    {
        public int id;
        public eTreeType treeType;
        public string name;
        public string resName;
        public string fruitName;
        public int fruitId;
        public int recoverTime;
    }
    public class o_config_vehicleShop
    {
        public int id;
        public eCoinType coinType;
        public float price;
        public string name;
        public string vehicle;
        public string unlockIcon;
        public string icon;
        public string driveAni;
        public int adRemainingCount;
    }
    public struct sBoatInfo
    {
        public readonly eCoinType _coinType;
        public readonly int _num;

        public sBoatInfo(eCoinType coinType, int num)
        {
            _coinType = coinType;
            _num = num;
        }
    }
    /// <summary>
    /// upgradeGold is the only list of unparsed strings among these records. The other arrays are
    /// parsed from semicolon lists.
    /// </summary>
    public class o_config_warehouse
    {
        public int id;
        public sNpcInfo[] npcInfo;
        public sWarehouseStorage[] storageInfos;
        public int capacity;
        public List<string> upgradeGold;
        public int upgradeCapacity;
    }
    public class o_config_weaponShop
    {
        public int id;
        public eCoinType coinType;
        public float price;
        public string name;
        public string weapon;
        public string unlockIcon;
        public string icon;
        public int adRemainingCount;
    }
    /// <summary>
    /// sign is set to false at load rather than read from XML.
    /// </summary>
    public class o_config_dailyReward
    {
        public int id;
        public eDailyRewardType dailyRewardType;
        public int day;
        public string name;
        public int num;
        public bool sign;
    }
    public class o_config_blinkBox
    {
        public int id;
        public eBlinkBoxType blinkboxType;
        public int blinkId;
        public int num;
        public int state;
    }
    /// <summary>
    /// blockIndex doubles as the map key, so it is unique within the loaded table.
    /// </summary>
    public class o_config_pig
    {
        public int blockIndex;
        public int num;
    }
    public class o_config_npcsayings
    {
        public int blockIndex;
        public string content;
        public int time;
    }
    /// <summary>
    /// key is both a field and the map key. value stays unparsed text.
    /// </summary>
    public class o_config_values
    {
        public int key;
        public string value;
        public int time;
    }

    /// <summary>
    /// Gold is 0, Diamond 1 and AD 2, so Count (3) equals the number of named members after
    /// Invalid. The XML coinType numbers use these values.
    /// </summary>
    public enum eCoinType
    {
        Invalid = -1,
        Gold,
        Diamond,
        AD,
        Count,
    }

    /// <summary>
    /// HarvestPlant is 0 through CollectWarehouse at 3, so Count is 4. Block ADType attributes are
    /// cast to these values.
    /// </summary>
    public enum eADType
    {
        Invalid = -1,
        HarvestPlant,
        HarvestTree,
        Sell,
        CollectWarehouse,
        Count,
    }

    /// <summary>
    /// Members start at 1: Gold 1, Diamond 2, Prop 3, BlindBox 4. Count is set to 4, so it has the
    /// same value as BlindBox and compares equal to it.
    /// </summary>
    public enum eDailyRewardType
    {
        Invalid = -1,
        Gold = 1,
        Diamond,
        Prop,
        BlindBox,
        Count = 4,
    }

    /// <summary>
    /// Up 0, Down 1, Left 2, Right 3, so Count is 4.
    /// </summary>
    public enum eDirType
    {
        Invalid = -1,
        Up,
        Down,
        Left,
        Right,
        Count,
    }

    /// <summary>
    /// Empty takes -1 in place of Invalid. Grass is 0 through BlinkBox at 12, so Count is 13.
    /// </summary>
    public enum eBlockType
    {
        Empty = -1,
        Grass,
        Plant,
        Tree,
        Hennery,
        CattleFarm,
        Market,
        Warehouse,
        Bridge,
        Transmit,
        AD,
        Unlock,
        Game,
        BlinkBox,
        Count,
    }

    /// <summary>
    /// GuideEnd and Count are both 1, so the two names share one value.
    /// </summary>
    public enum eValueType
    {
        Invalid = -1,
        GuideEnd = 1,
        Count = 1,
    }

    /// <summary>
    /// Gold is 0, Corn 1 through Cherry at 18, so Count is 19. Crops here do not share numbers with
    /// ePlantType, eTreeType or eWarehouseItemType, so a numeric cast between them changes meaning:
    /// ePlantType.Corn (0) cast to eItemType is Gold.
    /// </summary>
    public enum eItemType
    {
        Invalid = -1,
        Gold,
        Corn,
        Tomato,
        Sunflower,
        Egg,
        Milk,
        Wheat,
        Potato,
        Soybean,
        Watermelon,
        Cotton,
        Cabbage,
        Radish,
        Pepper,
        Grape,
        Apple,
        Orange,
        Lemon,
        Cherry,
        Count,
    }

    /// <summary>
    /// Corn is 0 through Grape at 11, so Count is 12. Position 9 is Carrot here, while eItemType
    /// has Radish and no Carrot.
    /// </summary>
    public enum ePlantType
    {
        Invalid = -1,
        Corn,
        Tomato,
        Sunflower,
        Wheat,
        Potato,
        Soybean,
        Watermelon,
        Cotton,
        Cabbage,
        Carrot,
        Pepper,
        Grape,
        Count,
    }

    /// <summary>
    /// Empty is 0 and Mature 3, so Count is 4. The stages follow the sprout, leaf and mature fields
    /// of the plant records.
    /// </summary>
    public enum ePlantStage
    {
        Invalid = -1,
        Empty,
        Sprout,
        Leaf,
        Mature,
        Count,
    }

    /// <summary>
    /// Child 0, Youth 1, Adult 2, matching the order of the animal record's time and Res fields.
    /// Count is 3.
    /// </summary>
    public enum eAnimalState
    {
        Invalid = -1,
        Child,
        Youth,
        Adult,
        Count,
    }

    /// <summary>
    /// ItemIcon is 0 through ADInfo at 10, so Count is 11. The pool asset's name attribute stores
    /// these numbers.
    /// </summary>
    public enum ePoolName
    {
        Invalid = -1,
        ItemIcon,
        CoinObj,
        FruitCorn,
        FruitSunflower,
        FruitTomato,
        PlantIcon,
        MarketInfo,
        CommonTip,
        FishSlider,
        FishGold,
        ADInfo,
        Count,
    }

    /// <summary>
    /// OpenBlockCount is 0 through Farmer at 4, so Count is 5. The task type attribute is cast to
    /// these values.
    /// </summary>
    public enum eTaskType
    {
        Invalid = -1,
        OpenBlockCount,
        Gold,
        Plant,
        Warehouse,
        Farmer,
        Count,
    }

    /// <summary>
    /// Apple is 0 through Cherry at 3, so Count is 4. In eItemType the same fruits run from 15 to
    /// 18.
    /// </summary>
    public enum eTreeType
    {
        Invalid = -1,
        Apple,
        Orange,
        Lemon,
        Cherry,
        Count,
    }

    /// <summary>
    /// Start 0 and End 1, so Count is 2.
    /// </summary>
    public enum eTreeEvent
    {
        Invalid = -1,
        Start,
        End,
        Count,
    }

    /// <summary>
    /// Members start at 1: Gold 1 through Plant at 7, so Count is 8, and 0 has no name.
    /// </summary>
    public enum eBlinkBoxType
    {
        Invalid = -1,
        Gold = 1,
        Diamond,
        Vehicle,
        Skin,
        Weapon,
        Strength,
        Plant,
        Count,
    }

    /// <summary>
    /// Corn is 0 here but 1 in eItemType, so warehouse item numbers and eItemType numbers differ by
    /// one for these three crops.
    /// </summary>
    public enum eWarehouseItemType
    {
        Invalid = -1,
        Corn,
        Tomato,
        Sunflower,
        Count,
    }
}
