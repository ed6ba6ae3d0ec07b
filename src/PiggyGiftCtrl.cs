/*
 * Spawns and tracks pig objects on the blocks listed in the pig config, with at most one pig per
 * block. Spawning waits until isFirstComplete is true, then follows a world load or the addition
 * of a pig block after 20 delay units. When a pig leaves, it respawns on the same block 300 units
 * later. OpenView shows the gift dialog only while the cooldown flag is clear, and ResetCD clears
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using MEvent;
using UnityEngine;

public class PiggyGiftCtrl : Singleton<PiggyGiftCtrl>
{
    /// <summary>
    /// Live pig for each block index; the key check in CreatePiggyOnBlock keeps it to one pig per
    /// block.
    /// </summary>
    private Dictionary<int, Transform> _piggyTrans = new Dictionary<int, Transform>();
    /// <summary>
    /// Set by OpenView and cleared only by ResetCD; while it is set, OpenView does nothing.
    /// </summary>
    private bool _piggyBankCD;

    public void OnStart()
    {
        // No pig spawns until OnStart has bound these handlers.
        Singleton<EventSystem>.Instance.Bind(eEventType.AddBlockComplete, OnAddBlockComplete);
        Singleton<EventSystem>.Instance.Bind(eEventType.WorldLoaded, OnWorldLoaded);
    }

    public void OpenView()
    {
        if (_piggyBankCD)
            return;

        // The flag is set even when the dialog is already open and no new one is shown.
        _piggyBankCD = true;
        if (Singleton<UIManager>.Instance.GetSingletonUi<PiggyGiftDialog>(eUIType.PiggyGiftDialog, out var dialog))
            return;

        Singleton<UIManager>.Instance.ShowLayer<PiggyGiftDialog>(eUIType.PiggyGiftDialog);
    }

    private void OnAddBlockComplete(object[] args)
    {
        var blockIndex = (int) args[0];
        // A bought pig block gets its pig 20 s later, as at a world load (tutorial complete only).
        if (!Singleton<StorageMgr>.Instance.isFirstComplete() || !Singleton<AutoConfig>.Instance.o_config_pig_map.ContainsKey(blockIndex)) return;
        // This timer is owned by this controller, so the Kill(..., this) calls in
        // GuideCompleteCreatePiggy and ChangeFishWorld cancel it.
        Singleton<TimerManager>.Instance.Launch(eTimerName.CreatePiggy, TimeUtils.GetTimerDelay(20),
            1, 1, this, CreatePiggy, new object[] {blockIndex});
    }

    /// <summary>
    /// Gathers the configured pig blocks that already exist in the world and spawns all of them
    /// together 20 delay units later.
    /// </summary>
    private void OnWorldLoaded(object[] args)
    {
        if (!Singleton<StorageMgr>.Instance.isFirstComplete()) return;
        var list = new List<int>();
        foreach (var kv in Singleton<AutoConfig>.Instance.o_config_pig_map)
        {
            var blockIndex = kv.Key;
            if (Singleton<WorldMgr>.Instance.CheckBlockExist(blockIndex))
                list.Add(blockIndex);
        }

        Singleton<TimerManager>.Instance.Launch(eTimerName.CreatePiggy, TimeUtils.GetTimerDelay(20),
            1, 1, this, CreatePiggys, new object[] {list.ToArray()});
    }

    public void ResetCD()
    {
        _piggyBankCD = false;
    }

    private void CreatePiggys(params object[] param)
    {
        // The launcher passes the block list as an int[] in the first slot.
        var blockIndexes = (int[]) param[0];
        foreach (var blockIndex in blockIndexes)
        {
            CreatePiggyOnBlock(blockIndex);
        }
    }

    private void CreatePiggyOnBlock(int blockIndex)
    {
        // An already-tracked block is ignored, so overlapping load and respawn timers still
        // produce one pig.
        if (_piggyTrans.ContainsKey(blockIndex)) return;
        var piggy = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabAnimal, "Pig");
        GameUtils.GetBlockPosition(blockIndex, out var pos);
        var piggyObj = UnityEngine.Object.Instantiate(piggy);
        Singleton<WorldMgr>.Instance.AddBiology(piggyObj.transform, pos);
        _piggyTrans.Add(blockIndex, piggyObj.transform);
    }

    private void CreatePiggy(params object[] param)
    {
        var blockIndex = (int) param[0];
        CreatePiggyOnBlock(blockIndex);
    }

    public void PiggyDisappear(int blockIndex)
    {
        // An untracked block is ignored, so no respawn is scheduled for it.
        if (!_piggyTrans.TryGetValue(blockIndex, out var tf)) return;
        tf.GetComponent<Pig>().MoveOutOfScreen();
        // The pig is forgotten right away; a new one on the same block is scheduled after 300
        // seconds, on a timer of the block's own, so other blocks' pending pigs are kept.
        _piggyTrans.Remove(blockIndex);
        Singleton<TimerManager>.Instance.Kill(eTimerName.CreatePiggy, blockIndex);
        Singleton<TimerManager>.Instance.Launch(eTimerName.CreatePiggy, TimeUtils.GetTimerDelay(300),
            1, 1, blockIndex, CreatePiggy, new object[] {blockIndex});
    }

    /// <summary>
    /// Replaces the pending shared spawn timer with one that puts pigs on every existing configured
    /// pig block after 300 delay units.
    /// </summary>
    public void GuideCompleteCreatePiggy()
    {
        Singleton<TimerManager>.Instance.Kill(eTimerName.CreatePiggy, this);
        Singleton<TimerManager>.Instance.Launch(eTimerName.CreatePiggy, TimeUtils.GetTimerDelay(300),
            1, 1, this, CreatePiggys, new object[] {Singleton<AutoConfig>.Instance.o_config_pig_map.Keys.Where(Singleton<WorldMgr>.Instance.CheckBlockExist).ToArray()});
    }

    public void ChangeFishWorld()
    {
        // Destroys the pig objects and forgets their blocks, so the next world load brings them
        // back.
        foreach (var kv in _piggyTrans)
            if (_piggyTrans.TryGetValue(kv.Key, out var tf))
            {
                UnityEngine.Object.Destroy(tf.gameObject);
                tf = null;
            }
        _piggyTrans.Clear();

        // Cancels the shared spawn timer and each per-block respawn timer, so no pending spawn
        // fires after the clear.
        Singleton<TimerManager>.Instance.Kill(eTimerName.CreatePiggy, this);
        foreach (var blockIndex in Singleton<AutoConfig>.Instance.o_config_pig_map.Keys)
            Singleton<TimerManager>.Instance.Kill(eTimerName.CreatePiggy, blockIndex);
    }
}
