using static AutoConfig;
using MEvent;
using UnityEngine;

public class TreeBlock : SceneBlock
{
    [SerializeField]
    private Transform ShakeArea;

    /// <summary>
    /// Shake distance must add up past this before a shake fires. Example: three events of 200 give
    /// 600, which shakes the tree and resets the total to 0, dropping the excess.
    /// </summary>
    private readonly float ShakeRangeNum = 500f;

    /// <summary>
    /// Must be set through SetTreeType before Start, because InitBlock reads it there.
    /// </summary>
    private eTreeType _treeType;

    private GameObject _treeObj;

    private Tree _tree;

    private EventObject _treeShakeEO;

    private float _shakeRange;

    protected override void OnStart()
    {
        _treeShakeEO = Singleton<EventSystem>.Instance.Bind(eEventType.TreeShake, OnTreeShake);
    }

    private void OnDestroy()
    {
        Singleton<EventSystem>.Instance.UnBind(_treeShakeEO);
    }

    /// <summary>
    /// The apple button appears only for a loaded tree that is not already in a shake.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (_tree == null)
        {
            return;
        }

        int treeId = _tree.GetTreeId();
        if (Singleton<TreeCtrl>.Instance.GetTreeShakeState(treeId))
        {
            return;
        }

        if (other != null && other.CompareTag("Player") && 
            Singleton<UIManager>.Instance.GetSingletonUi(eUIType.MainView, out MainView mainView))
        {
            mainView.ShowAppleBtn(_index, _tree.GetTreeId());
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other != null && other.CompareTag("Player") &&
            Singleton<UIManager>.Instance.GetSingletonUi(eUIType.MainView, out MainView mainView))
        {
            mainView.HideAppleBtn();
        }
    }

    public void SetTreeType(eTreeType treeType)
    {
        _treeType = treeType;
    }

    public Vector3 GetShakePosition()
    {
        return ShakeArea.position;
    }

    public Tree GetTree()
    {
        return _tree;
    }

    protected override void SetBlockType()
    {
        _blockType = eBlockType.Tree;
    }

    /// <summary>
    /// An unknown tree type or a missing asset leaves _tree null, and the trigger and shake
    /// handlers then do nothing.
    /// </summary>
    protected override void InitBlock()
    {
        if (!Singleton<AutoConfig>.Instance.o_config_tree_map.TryGetValue((int)_treeType, out AutoConfig.o_config_tree data))
        {
            return;
        }

        GameObject asset = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabTree, data.resName);
        if (!asset)
        {
            return;
        }

        _treeObj = Instantiate(asset);
        _treeObj.transform.SetParent(transform, false);
        _treeObj.transform.localPosition = new Vector3(0f, 1.2f, 0f);
        _tree = _treeObj.GetComponent<Tree>();
        _tree.OnInit(data.fruitId, data.fruitName);
    }

    /// <summary>
    /// Only the tree the player is targeting accumulates distance. args[0] must be a boxed float.
    /// </summary>
    private void OnTreeShake(params object[] args)
    {
        if (!_tree)
        {
            return;
        }

        int cacheTreeId = _tree.GetTreeId();
        int playerTreeId = Singleton<PlayerMgr>.Instance.GetShakeTreeId();
        if (playerTreeId != cacheTreeId)
        {
            return;
        }

        if (Singleton<TreeCtrl>.Instance.GetTreeShakeState(cacheTreeId))
        {
            return;
        }

        float shakeDistance = (float)args[0];
        _shakeRange += shakeDistance;
        if (_shakeRange <= ShakeRangeNum)
        {
            return;
        }

        _shakeRange = 0;
        _tree.ShakeTree();
        // The player's shake clip plays only when a fruit actually dropped.
        bool dropSuccess = _tree.DropFruit();
        if (dropSuccess)
        {
            ScenePlayer player = Singleton<WorldMgr>.Instance.GetPlayer();
            if (player != null)
            {
                player.PlayShakeAni();
            }
        }
    }
}
