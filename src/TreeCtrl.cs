/*
 * Tracks trees and the tree view. Trees register for sequential ids, and a per-id flag records the
 * shake cooldown. OpenTreeView shows the view only when the current block is a Tree block.
 * CloseTreeView closes it, restores the main camera and reports the end to the guide tracker.
 */
using System.Collections.Generic;
using System.Linq;

public class TreeCtrl : Singleton<TreeCtrl>
{
    private TreeView _view;
    private readonly Dictionary<int, Tree> _treeMap = new Dictionary<int, Tree>();
    private readonly Dictionary<int, bool> _treeShakeMap = new Dictionary<int, bool>();

    private bool _treeFlag;

    private int _treeId;
    /// <summary>
    /// Returns the id and then increments it, so ids run 0, 1, 2 in registration order and Add
    /// never meets an existing key.
    /// </summary>
    public int RegisterTree(Tree tree)
    {
        _treeMap.Add(_treeId, tree);
        return _treeId++;
    }

    public bool GetTree(int id, out Tree tree)
    {
        return _treeMap.TryGetValue(id, out tree);
    }

    public Tree[] GetTrees()
    {
        return _treeMap.Values.ToArray();
    }

    /// <summary>
    /// Ids that were never set, or that have recovered, read as false.
    /// </summary>
    public bool GetTreeShakeState(int id)
    {
        if (_treeShakeMap.TryGetValue(id, out var state))
        {
            return state;
        }
        return false;
    }

    public void SetTreeShakeCD(int id)
    {
        _treeShakeMap[id] = true;
    }

    public void RecoverTreeShakeCD(int id)
    {
        _treeShakeMap[id] = false;
    }

    public void OpenTreeView()
    {
        // 判断当前场景是否为果园场景
        var index = GameUtils.GetBlockIndex();
        if (!Singleton<WorldMgr>.Instance.GetBlock(index, out var sceneBlock))
        {
            return;
        }
        if (sceneBlock.GetBlockType() != AutoConfig.eBlockType.Tree)
        {
            return;
        }

        // The stored view is what CloseTreeView later closes.
        _view = Singleton<UIManager>.Instance.ShowLayer<TreeView>(eUIType.TreeView, null);
        Singleton<UIManager>.Instance.HideMainView();
    }
    public void CloseTreeView()
    {
        // The null check turns a second call into a no-op.
        if (_view == null)
        {
            return;
        }
        _view.Close();
        _view = null;

        Singleton<CameraMgr>.Instance.ChangeMainCamera();
        Singleton<GuideMgr>.Instance.TrackNewerTree(AutoConfig.eTreeEvent.End);
    }
}
