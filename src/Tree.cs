/*
 * Drives one fruit tree. It gets its id by registering with TreeCtrl on Awake, collects its fruit
 * child transforms on Start, and receives its fruit item id and prefab name through OnInit. Each
 * DropFruit call replaces the next hanging fruit with a spawned prefab. After the last fruit
 * drops, it ends the shake, turns the dropped fruit into UI icons that fly to the main view and
 * grant one item each, and starts the regrow timer. OnAppleTreeMature shows the fruit again and
 * lifts the cooldown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 苹果树（并且负责与Assets/PrefabAssets/Trees/中的苹果树互动）
/// </summary>
public class Tree : MonoBehaviour
{
    [SerializeField] private AutoConfig.eTreeType TreeType = AutoConfig.eTreeType.Invalid;
    [SerializeField] private Transform Fruits;
    [SerializeField] private Animation ShakeAni;

    private int _treeId;

    // 当前掉落的果实序号
    private int _DropId = 0;

    // 苹果id
    private int _fruitId;

    // 苹果预制体名称
    private string _fruitName;

    // 用于储存子节点，子节点即为每个苹果
    private readonly List<Transform> _fruitList = new List<Transform>();

    // 用于储存摇出来的苹果
    private readonly List<Transform> _dropFruitList = new List<Transform>();

    /// <summary>
    /// 注册苹果树
    /// </summary>
    private void Awake()
    {
        _treeId = Singleton<TreeCtrl>.Instance.RegisterTree(this);
    }

    private void Start()
    {
        InitFruits();
    }

    public void OnInit(int fruitId, string name)
    {
        _fruitId = fruitId;
        _fruitName = name;
    }

    public int GetTreeId()
    {
        return _treeId;
    }

    /// <summary>
    /// 初始化约定果实list
    /// </summary>
    private void InitFruits()
    {
        for (int i = 0; i < Fruits.childCount; i++)
        {
            Transform fruit = Fruits.GetChild(i);
            _fruitList.Add(fruit);
        }
    }

    /// <summary>
    /// 采集苹果
    /// </summary>
    public bool DropFruit()
    {
        // DropFruit returns false when no fruit is left and also after dropping the last fruit;
        // true means more fruit remain.
        if (_DropId >= _fruitList.Count)
            return false;
        Transform p = _fruitList[_DropId];

        GameObject fruit =
            Instantiate(AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabTree, _fruitName));
        fruit.transform.SetParent(p.parent, false);
        // The spawned fruit sits under the same parent and copies the pose of the hanging fruit's
        // skinned-mesh root bone.
        fruit.transform.position = p.GetComponent<SkinnedMeshRenderer>().rootBone.position;
        fruit.transform.rotation = p.GetComponent<SkinnedMeshRenderer>().rootBone.rotation;
        p.gameObject.SetActive(false);
        _dropFruitList.Add(fruit.transform);

        // Sends the number dropped so far and the total, e.g. 1 of 5 on the first shake.
        Singleton<MEvent.EventSystem>.Instance.Fire(eEventType.AppleDrop, _DropId + 1, _fruitList.Count);

        // With 5 fruits, the fifth call raises _DropId to 5, which runs the end-of-shake steps and
        // resets the index to 0 for the next cycle.
        if (++_DropId == _fruitList.Count)
        {
            Singleton<TreeCtrl>.Instance.CloseTreeView();
            Singleton<TreeCtrl>.Instance.SetTreeShakeCD(_treeId);
            // Setting -1, PlayerMgr's initial value, records that no tree is being shaken.
            Singleton<PlayerMgr>.Instance.SetShakeTreeId(-1);
            Singleton<WorldMgr>.Instance.GetPlayer().PlayShakeEndAni();
            ApplesAppear();
            _DropId = 0;

            // With no tree config for TreeType, no regrow timer starts, so the fruit stays hidden.
            if (!Singleton<AutoConfig>.Instance.o_config_tree_map.TryGetValue((int) TreeType, out var config))
            {
                return false;
            }

            int timerDelay = TimeUtils.GetTimerDelay(config.recoverTime);
            Singleton<TimerManager>.Instance.Kill(eTimerName.AppleTreeMature, this); // 防止重复开启计时器
            Singleton<TimerManager>.Instance.Launch(eTimerName.AppleTreeMature, timerDelay, 1, 1, this, OnAppleTreeMature);
            return false;
        }

        return true;
    }

    /// <summary>
    /// 苹果树摇晃
    /// </summary>
    public void ShakeTree()
    {
        if (ShakeAni)
        {
            ShakeAni.Play("shake");
        }
    }

    /// <summary>
    /// 苹果树摇晃停止
    /// </summary>
    private void StopShake()
    {
        if (ShakeAni)
        {
            ShakeAni.Stop();
        }
    }

    /// <summary>
    /// 摇出来的苹果变成苹果icon并弹到首页
    /// </summary>
    private void ApplesAppear()
    {
        StopShake();
        // Without the item icon pool, the dropped fruit objects are neither converted nor
        // destroyed, and the list is kept.
        if (Singleton<PoolMgr>.Instance.GetPool(AutoConfig.ePoolName.ItemIcon, out Pool itemIconPool))
        {
            foreach (Transform apple in _dropFruitList)
            {
                // Each icon starts at its fruit's screen position. The item is granted only by the
                // icon's callback, so while the main view is not found, that fruit grants nothing.
                Vector3 initPos = Camera.main.WorldToScreenPoint(apple.transform.position);
                var itemIcon = itemIconPool.RentObject<ItemIcon>();
                Singleton<UIManager>.Instance.AddUpperLayer(itemIcon.transform, initPos);
                if (Singleton<UIManager>.Instance.GetSingletonUi(eUIType.MainView, out MainView main))
                {
                    Vector3 p = main.GetFruitIconPosition(_fruitId);
                    itemIcon.OnInit(_fruitId, p,(args) =>
                    {
                        Singleton<MoneyMgr>.Instance.AddItem(_fruitId, 1);
                    });
                }

                // The scene fruit is destroyed once its icon has been spawned.
                Destroy(apple.gameObject);
            }

            _dropFruitList.Clear();
        }
    }

    /// <summary>
    /// 苹果树成熟之后，苹果树可以摇
    /// </summary>
    private void OnAppleTreeMature(params object[] args)
    {
        // Every fruit is shown again, which matches the _DropId reset to 0 when the last fruit
        // dropped.
        for (int i = 0; i < _fruitList.Count; i++)
        {
            _fruitList[i].gameObject.SetActive(true);
        }

        Singleton<TreeCtrl>.Instance.RecoverTreeShakeCD(_treeId);
    }

    /// <summary>
    /// 苹果树收获所有果实
    /// </summary>
    public void OnHarvest()
    {
        // Skips trees already on cooldown; otherwise grants all fruit at once and starts the
        // cooldown and, as a shake does, the regrow timer.
        if (Singleton<TreeCtrl>.Instance.GetTreeShakeState(_treeId))
        {
            return;
        }
        
        // The item count granted equals the number of fruit children, so 5 children give 5 items.
        Singleton<TreeCtrl>.Instance.SetTreeShakeCD(_treeId);
        for (int i = 0; i < _fruitList.Count; i++)
        {
            _fruitList[i].gameObject.SetActive(false);
        }

        Singleton<MoneyMgr>.Instance.AddItem(_fruitId, _fruitList.Count);
        if (Singleton<AutoConfig>.Instance.o_config_tree_map.TryGetValue((int) TreeType, out var config))
            Singleton<TimerManager>.Instance.Launch(eTimerName.AppleTreeMature, TimeUtils.GetTimerDelay(config.recoverTime), 1, 1, this, OnAppleTreeMature);
    }
}
