/*
 * Shows the configured NPC saying for a block index as a toast, spawns a single guide NPC at that
 * block, and removes the NPC when the toast completes.
 */
using UnityEngine;

/// <summary>
/// NpcSayingsMgr
/// </summary>
public class NpcSayingsMgr : Singleton<NpcSayingsMgr>
{
    private GameObject _sceneNpc = null;

    public bool Hasencounter(int blockIndex)
    {
        var destDic = Singleton<AutoConfig>.Instance.o_config_npcsayings_map;
        return destDic.ContainsKey(blockIndex);
    }

    public void Say(int blockIndex)
    {
        var destDic = Singleton<AutoConfig>.Instance.o_config_npcsayings_map;
        if (!destDic.ContainsKey(blockIndex)) { return; }
        // sayings supplies the text and display time that are passed to the toast.
        if (!destDic.TryGetValue(blockIndex, out var sayings)) { return; }
        ShowGuideNpc(blockIndex);

        var dialog = Singleton<UIManager>.Instance.ShowLayer<ToastDialog>(eUIType.ToastDialog);
        if (dialog != null) dialog.SetToast(sayings.content, sayings.time, OnCompleted);
    }

    /// <summary>
    /// Only one NPC exists at a time; calling Say again while it is present keeps it at its first
    /// block.
    /// </summary>
    private void ShowGuideNpc(int blockIndex)
    {
        if (_sceneNpc == null)
            CreateGuideNpc(blockIndex);
    }

    private void CreateGuideNpc(int blockIndex)
    {
        var src = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabRole, "SceneGuideNpc");
        if (src == null) { return; }
        _sceneNpc = Object.Instantiate(src);
        GameUtils.GetBlockPosition(blockIndex, out Vector3 position);
        // A fixed height of 3 replaces the block position's y.
        position.y = 3;
        Singleton<WorldMgr>.Instance.AddBiology(_sceneNpc.transform, position);
        _sceneNpc.transform.eulerAngles = new Vector3(0.0f, 180f, 0.0f);
    }

    /// <summary>
    /// The toast's completion callback destroys the NPC and clears the field, so the next Say
    /// creates a fresh one.
    /// </summary>
    private void OnCompleted()
    {
        if (_sceneNpc == null) { return; }
        _sceneNpc.gameObject.SetActive(false);
        Object.Destroy(_sceneNpc);
        _sceneNpc = null;
    }
}
