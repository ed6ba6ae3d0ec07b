/*
 * Drives game-wide startup, per-frame ticking, scene-change teardown and quit-time saving by
 * calling other singletons in a fixed order. OnStart must run first. It records how many asset
 * bundles are queued for preloading, starts each manager, and only then sets _isLoaded, which
 * gates the OnUpdate and OnFixedUpdate forwarding. Each fixed step then dequeues and loads one
 * bundle, and GetSize and GetAllLoadSize report progress against the recorded total.
 */
using DG.Tweening;
using MEvent;
using UnityEngine;

public class LogicManager : Singleton<LogicManager>
{
    private bool _isLoaded = false;
    /// <summary>
    /// Static so the static progress getters can read it; it holds the queue length captured in
    /// OnStart.
    /// </summary>
    private static int _loadSize = 0;

    public void OnStart()
    {
        AssetBundleMgr.OnStart();
        _loadSize = AssetBundleMgr.GetPreLoadAssetBundleQueue().Count;
        Singleton<AutoConfig>.Instance.InitConfig();
        Singleton<TimerManager>.Instance.OnStart();
        Singleton<StorageMgr>.Instance.OnStart();
        Singleton<PoolMgr>.Instance.OnStart();
        Singleton<GuideMgr>.Instance.OnStart();
        //common
        Singleton<CommonRewardCtrl>.Instance.OnStart();
        Singleton<UIManager>.Instance.OnStart();
        //鱼类
        Singleton<PlantMgr>.Instance.OnStart();
        Singleton<OfflineMgr>.Instance.OnStart();
        Singleton<TaskMgr>.Instance.OnStart();
        Singleton<LevelMgr>.Instance.OnStart();
        Singleton<FarmerMgr>.Instance.OnStart();
        Singleton<PiggyGiftCtrl>.Instance.OnStart();
        
        Singleton<ADMgr>.Instance.OnStart();

        
        // Set last, so the update methods never tick managers before every OnStart call above has
        // returned.
        this._isLoaded = true;
    }

    public void OnChangeFishScene()
    {
        // Killing every tween first keeps running tweens from touching objects that the closing
        // calls below destroy.
        DOTween.KillAll();
       
        //common
        Singleton<UIManager>.Instance.CloseLowLayer();
        Singleton<UIManager>.Instance.CloseAllLayer();
        Singleton<PiggyGiftCtrl>.Instance.ChangeFishWorld();
        
        
        //fish
        Singleton<WorldMgr>.Instance.OnEnd();
        Singleton<GuideMgr>.Instance.OnEnd();
        Singleton<FarmerMgr>.Instance.OnEnd();
        Singleton<PlantMgr>.Instance.OnEnd();

        
    }

    public void OnUpdate()
    {
        if (this._isLoaded)
        {
            Singleton<EventSystem>.Instance.OnUpdate();
            Singleton<CommonTipCtrl>.Instance.OnUpdate();
            Singleton<FishGoldMgr>.Instance.OnUpdate();
            Singleton<AssistantMgr>.Instance.OnUpdate();
        }
    }

    public void OnFixedUpdate()
    {
        if (this._isLoaded)
        {
            Singleton<TimerManager>.Instance.OnFixedUpdate();
            // One bundle per fixed step spreads the preload across frames.
            LoadAssetBundle();
        }
    }

    public void OnApplicationQuit()
    {
        Singleton<StorageMgr>.Instance.SaveData();
    }


    public void LoadAssetBundle()
    {
        var queue = AssetBundleMgr.GetPreLoadAssetBundleQueue();
        if (queue.Count > 0)
        {
            AssetBundleMgr.LoadAssetBundle(queue.Dequeue());
        }
    }

    public static int GetSize()
    {
        // Counts bundles dequeued so far: with 10 queued at start and 3 still waiting, this
        // returns 7.
        return _loadSize - AssetBundleMgr.GetPreLoadAssetBundleQueue().Count;
    }

    public static int GetAllLoadSize()
    {
        return _loadSize;
    }
}
