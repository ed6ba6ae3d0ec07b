/*
 * Static cache for asset bundles read from files. GetCorrectPath turns every path into a full
 * path, and LoadAssetBundle loads each bundle once and keeps it in a dictionary keyed by that full
 * path until a DisposeAsset overload unloads and removes it. LoadRes, LoadResArray and LoadResUI
 * build on LoadAssetBundle. OnStart only queues bundle names for preloading and hands the queue
 * out through GetPreLoadAssetBundleQueue, and AssetBundlePath holds the bundle names that callers
 * pass in.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleMgr
{
    /// <summary>
    /// Keyed by the full path, not the short bundle name, so GetCorrectPath must be applied the
    /// same way when loading and when disposing.
    /// </summary>
    private static readonly Dictionary<string, AssetBundle> _assetBundles = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Filled by OnStart; nothing here dequeues it.
    /// </summary>
    private static readonly Queue<string> _preAssetBundleQueue = new Queue<string>();

    public static void OnStart()
    {
        Debug.Log("[AssetBundleMgr:OnStart]");
        //建议预加载开始界面需要使用的AB包(首界面所需要加载的资源是我们自己可掌控的，在引擎刚加载完毕之后自动加载这些资源)
        PreLoadAssetBundle(AssetBundlePath.RslButton);
        PreLoadAssetBundle(AssetBundlePath.RslOther);
        PreLoadAssetBundle(AssetBundlePath.RslFrame);
        PreLoadAssetBundle(AssetBundlePath.RslSlider);
        PreLoadAssetBundle(AssetBundlePath.PlantIcon);
        PreLoadAssetBundle(AssetBundlePath.Pool);
        PreLoadAssetBundle(AssetBundlePath.Shader);
    }

    public static Queue<string> GetPreLoadAssetBundleQueue()
    {
        return _preAssetBundleQueue;
    }

    private static void PreLoadAssetBundle(string path)
    {
        // There is no duplicate check, so calling OnStart twice queues every name again.
        _preAssetBundleQueue.Enqueue(path);
    }

    /// <summary>
    /// 获取资源路径
    /// </summary>
    public static string GetCorrectPath(string path)
    {
        // Joins with no separator after the prefix, so "rsl_button" becomes Application.dataPath
        // followed by "!assets/rsl_button"; it also logs each resolved path.
        var correctPath = Application.dataPath + "!assets/" + path;
        Debug.Log(correctPath);
        return correctPath;
    }

    /// <summary>
    /// 加载AB资源
    /// </summary>
    public static AssetBundle LoadAssetBundle(string path)
    {
        var correctPath = GetCorrectPath(path);
        if (_assetBundles.ContainsKey(correctPath))
        {
            return _assetBundles[correctPath];
        }

        // Failed loads are not cached, so a later call with the same path tries the file again.
        var ab = AssetBundle.LoadFromFile(correctPath);
        if (ab != null)
        {
            _assetBundles.Add(correctPath, ab);
            Debug.LogFormat("[AssetBundleMgr:LoadAssetBundle] AssetBundles:{0}", path);
        }
        else
        {
            Debug.LogFormat("[AssetBundleMgr:LoadAssetBundle] Is Null AssetBundles:{0}", path);
        }

        return ab;
    }

    public static T LoadRes<T>(string path, string fileName) where T : UnityEngine.Object
    {
        var res = LoadAssetBundle(path);

        // Null comes back both when the bundle fails to load and when it has no asset with that
        // name; the bundle itself stays cached either way.
        if (!res || !res.Contains(fileName))
        {
            return null;
        }

        return res.LoadAsset<T>(fileName);
    }

    public static T[] LoadResArray<T>(string path) where T : UnityEngine.Object
    {
        var res = LoadAssetBundle(path);
        if (!res)
        {
            return null;
        }

        // Unloads the bundle right after loading, keeping the loaded assets, and drops it from the
        // cache dictionary, so the next load reads it from file again.
        var asset = res.LoadAllAssets<T>();
        DisposeAsset(path);
        return asset;
    }

    //AssetBundleName 统一为"ui_xx"
    public static T LoadResUI<T>(eUIType uIType, string fileName) where T : UnityEngine.Object
    {
        // Example: eUIType.MainView gives the bundle "ui_mainview"; DisposeAsset(eUIType) builds
        // the same name, so the two must stay in step.
        var typeName = System.Enum.GetName(typeof(eUIType), uIType);
        return LoadRes<T>(string.Format("{0}_{1}", AssetBundlePath.UIPrefix, typeName.ToLower()), fileName);
    }

    /// <summary>
    /// 释放AB包资源
    /// </summary>
    public static void DisposeAsset(eUIType uiType)
    {
        var typeName = System.Enum.GetName(typeof(eUIType), uiType);
        var assetBundlePath = string.Format("{0}_{1}", AssetBundlePath.UIPrefix, typeName.ToLower());
        var correctPath = GetCorrectPath(assetBundlePath);
        if (_assetBundles.ContainsKey(correctPath))
        {
            var ab = _assetBundles[correctPath];
            if (ab != null)
            {
                // Passing true also destroys assets already loaded from this bundle, unlike the
                // default of the string overload.
                ab.Unload(true);
                Debug.LogFormat("[AssetBundleMgr:DisposeAsset] AssetBundles:{0}", assetBundlePath);
            }

            // The entry is removed even when the stored bundle is null, so the next load reads the
            // file again.
            _assetBundles.Remove(correctPath);
        }
    }

    /// <summary>
    /// 释放AB包资源
    /// true时是强制删除加载资源，情况很可能导致场景UI全部卸载
    /// false时AB包loadfromfile的资源会卸载，AB包动态加载的资源不会去掉
    /// </summary>
    public static void DisposeAsset(string path, bool unloadAllLoadedObjects = false)
    {
        var correctPath = GetCorrectPath(path);
        if (_assetBundles.ContainsKey(correctPath))
        {
            var ab = _assetBundles[correctPath];
            if (ab != null)
            {
                // With the default false only the bundle is released and assets already loaded
                // from it stay alive; LoadResArray relies on this to keep its returned array.
                ab.Unload(unloadAllLoadedObjects);
                Debug.LogFormat("[AssetBundleMgr:DisposeAsset] AssetBundles:{0}", path);
            }

            _assetBundles.Remove(correctPath);
        }
    }
}

/// <summary>
/// Bundle names passed to AssetBundleMgr; UIPrefix is combined with a lowercase eUIType name rather
/// than used alone.
/// </summary>
public static class AssetBundlePath
{
    //others
    public static readonly string RslOther = "rsl_other";
    public static readonly string RslButton = "rsl_button";
    public static readonly string RslFrame = "rsl_frame";
    public static readonly string RslSlider = "rsl_slider";

    //prefab
    public static readonly string PrefabPlayer = "prefab_player";
    public static readonly string PrefabRole = "prefab_role";
    public static readonly string PrefabBlock = "prefab_block";
    public static readonly string PrefabPlant = "prefab_plant";
    public static readonly string PrefabAnimal = "prefab_animal";
    public static readonly string PrefabFruit = "prefab_fruit";
    public static readonly string PrefabOther = "prefab_other";
    public static readonly string PrefabEffect = "prefab_effect";
    public static readonly string PrefabTree = "prefab_tree";

    //fish
    public static readonly string Fish = "fish";

    //ui
    public static readonly string UIPrefix = "ui";
    public static readonly string UIComponent = "ui_component";

    //xml
    public static readonly string XmlConfig = "xml_config";
    public static readonly string PlantIcon = "plant_icon";

    //image
    public static readonly string ImgPrefix = "img";

    //pool
    public static readonly string Pool = "pool";

    //sound/bgm
    public static readonly string Bgm = "bgm";
    public static readonly string Sound = "sound";

    //commonres
    public static readonly string CommonRes = "commonres";

    //font
    public static readonly string Font = "font";
    
    //装饰
    public static readonly string Ornament = "ornament";
    
    //皮肤
    public static readonly string Skin = "skin";
    
    //Shader
    public static readonly string Shader = "shader";
    
    //武器
    public static readonly string Weapon = "weapon";
    
    //交通工具
    public static readonly string Vehicle = "vehicle";
    
    //广告
    public static readonly string ADNpc = "adnpc";
}
