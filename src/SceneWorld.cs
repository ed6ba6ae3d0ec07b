/*
 * Builds the farm scene. Each farm config entry is queued, then a timer builds up to ten queued
 * blocks per tick under blockParent and records each one in WorldMgr. When the queue runs dry, the
 * timer stops, locked placeholder slots and empty filler blocks are placed around the open blocks,
 * WorldLoaded is fired and the loading view is closed. Later, each AddBlock event replaces the
 * named Unlock placeholder with the real block and repeats the neighbour pass. Start also spawns
 * the player under biologyParent and points the orbit camera at it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEvent;

public class SceneWorld : MonoBehaviour
{
	#region SerializeField
	[SerializeField]
	private Transform blockParent;
	[SerializeField]
	private Transform biologyParent;
	public Transform Ornament;
	#endregion

	/// <summary>
	/// Farm configs waiting to be built. CreateBaseWorld fills it in one go and CreateBlock drains
	/// it on the timer.
	/// </summary>
	private readonly Queue<AutoConfig.sFarmConfig> _blockNameQueue = new Queue<AutoConfig.sFarmConfig>();
	/// <summary>
	/// Handle returned by binding AddBlock, kept so OnDestroy can unbind the same callback.
	/// </summary>
	private EventObject _addBlockEO = null;


	private void Awake()
	{
		// Bound before MainView shows (and binds), so a bought block is built, and counted as open,
		// before MainView reacts to it.
        _addBlockEO = Singleton<EventSystem>.Instance.Bind(eEventType.AddBlock, AddBlockCallback);
		Singleton<UIManager>.Instance.ShowMainView();
		Singleton<UIManager>.Instance.ShowLayer<BillboardView>(eUIType.BillboardView, null);
		Singleton<WorldMgr>.Instance.SetWorld(this);
	}

	private void Start()
	{
		// Only queues the configs; no block exists until the CreateBlock timer ticks, so the queue
		// is already full when the timer below starts.
		CreateBaseWorld();
		CreatePlayer();

		Singleton<FindWayHelper>.Instance.OnInit();
		Singleton<GuideMgr>.Instance.OnInit();

        // Timer keyed by its name and this object. CreateBlock kills it once the queue is empty,
        // and OnDestroy kills it too in case the scene closes while blocks are still being built.
        Singleton<TimerManager>.Instance.Launch(eTimerName.CreateBlock, GlobalDefine.Nodelay, GlobalDefine.Unlimited, 1, this, CreateBlock);
        TDGAScript.TrackNewer("新手-进入游戏-进入主场景", "开始加载主场景", StorageMgr.STARTLOAD_MAIN);
    }

	private void OnDestroy()
	{
		// Unbinding and killing the timer keep events and ticks from calling into this destroyed
		// object.
		Singleton<EventSystem>.Instance.UnBind(_addBlockEO);
		Singleton<TimerManager>.Instance.Kill(eTimerName.CreateBlock, this);
	}

	private void CreateBlock(params object[] param)
	{
		// An empty queue means every queued block has been handled. Placeholders are only added
		// now, so they compare against the full open-block count; then loading ends.
		if (_blockNameQueue.Count == 0)
        {
            Singleton<TimerManager>.Instance.Kill(eTimerName.CreateBlock, this);
            RefreshUnlockBlock();
            Singleton<EventSystem>.Instance.Fire(eEventType.WorldLoaded);
            Singleton<EventSystem>.Instance.Fire(eEventType.CloseView, eUIType.LoadingView);
            return;
        }
		// The bound is re-read after each Dequeue, so a tick takes at most 10. For example, with 7
		// left it takes 4 (it stops at i=4 against a count of 3) and leaves 3 for later ticks.
		for (int i = 0; i < Mathf.Min(_blockNameQueue.Count, 10); i++)
		{
			AutoConfig.sFarmConfig config = _blockNameQueue.Dequeue();
			CreateSingleBlock(config);
		}
	}

	public Transform GetBlockParent()
	{
		return blockParent;
	}

	public Transform GetBiologyParent()
	{
		return biologyParent;
	}

	/// <summary>
	/// 创建静态世界
	/// </summary>
	public void CreateBaseWorld()
	{
		// Enumerates o_config_farm in its own order; nothing is filtered here, since
		// CreateSingleBlock decides what gets built.
		var itor = Singleton<AutoConfig>.Instance.o_config_farm.GetEnumerator();
		while (itor.MoveNext())
		{
			_blockNameQueue.Enqueue(itor.Current.Value);
		}
	}

	/// <summary>
	/// 创建单个模块
	/// </summary>
	private void CreateSingleBlock(AutoConfig.sFarmConfig farmConfig, bool isNew = false)
	{
		// The config is re-read by index, so price and block id come from o_config_farm while the
		// position uses the farmConfig passed in.
		int index = farmConfig._index;
		AutoConfig.sFarmConfig config;
		if (!Singleton<AutoConfig>.Instance.o_config_farm.TryGetValue(index, out config))
			return;
		int blockId = config._blockId;
		AutoConfig.o_config_block configBlock;
		if (!Singleton<AutoConfig>.Instance.o_config_block_map.TryGetValue(blockId, out configBlock))
			return;
		// Empty cells get no block here; CreateEmptyBlock fills them beside open blocks.
		if (configBlock.blockType == AutoConfig.eBlockType.Empty)
			return;

		if (configBlock.blockType == AutoConfig.eBlockType.Transmit)
			Singleton<TransmitMgr>.Instance.RegisterTransmit(index);

		WorldMgr mgr = Singleton<WorldMgr>.Instance;
		// A stored price equal to the config price marks the block as already bought. For example,
		// config 200 and stored 200 builds it during load.
		float price = mgr.GetBlockLockMap(index);
		if (config._price != price)
		{
			if (configBlock.condition > Singleton<WorldMgr>.Instance.GetOpenBlockCount() && configBlock.level > Singleton<LevelMgr>.Instance.GetShowLevel())
				return;
		}

		if (config._price == price || isNew)
		{
			// The enum name selects the prefab under Block resources, so each buildable block type
			// needs a prefab with that name.
			string blockTypeName = System.Enum.GetName(typeof(AutoConfig.eBlockType), configBlock.blockType);
			GameObject unlockPrefab = LoadHelper.LoadRes<GameObject>("Block", blockTypeName);
			if (unlockPrefab == null)
				return;
			GameObject go = Instantiate(unlockPrefab);
			Transform trans = go.transform;
			trans.SetParent(blockParent, false);
			trans.name = blockTypeName;
			// Cells are 5 units apart: column 3, row 2 lands at (15, 0, 10).
			trans.localPosition = new Vector3(farmConfig._column * 5, 0.0f, farmConfig._row * 5);
			SceneBlock sceneBlock = go.GetComponent<SceneBlock>();
			sceneBlock.SetIndex(index);
			sceneBlock.SetBlockId(blockId);
			sceneBlock.IsNewBlock(isNew);
			mgr.AddBlock(index, sceneBlock);
			// Stores the config price so the equality check above treats this block as bought.
			mgr.AddBlockLockMap(index, config._price);
			// Unlock placeholders are not counted as open, so they do not raise the count that
			// condition checks compare against.
			if (configBlock.blockType != AutoConfig.eBlockType.Unlock)
				mgr.AddOpenBlock(index);
			if (configBlock.blockType == AutoConfig.eBlockType.Plant)
			{
				// Each cast relies on the prefab for that type carrying the matching SceneBlock
				// subclass.
				PlantBlock plantBlock = (PlantBlock)sceneBlock;
				plantBlock.SetPlantType(configBlock.plantType);
				mgr.UnionPlantBlock(farmConfig._index); 
			}
			else if (configBlock.blockType == AutoConfig.eBlockType.Tree)
			{
				TreeBlock treeBlock = (TreeBlock)sceneBlock;
				treeBlock.SetTreeType(configBlock.treeType);
			}
			else if (configBlock.blockType == AutoConfig.eBlockType.AD)
			{
				ADBlock adBlock = (ADBlock)sceneBlock;
				adBlock.SetADType(configBlock.ADType);
			}
			else if (configBlock.blockType == AutoConfig.eBlockType.BlinkBox)
			{
				BlinkBoxBlock blinkBoxBlock = (BlinkBoxBlock)sceneBlock;
				blinkBoxBlock.SetBlinkBoxId(configBlock.blinkboxId);
			}
			Singleton<OrnamentMgr>.Instance.SetOrnamentBlockActive(farmConfig._index, true, isNew);
		}
	}

	/// <summary>
	/// 刷新解锁的模块
	/// </summary>
	private void RefreshUnlockBlock()
	{
		// Placeholders are placed around all open blocks before any empty filler. CreateEmptyBlock
		// skips any index WorldMgr already holds, so fillers take only the cells left over.
		List<int> activeBlockList = Singleton<WorldMgr>.Instance.GetOpenBlockList();
		for (int i = 0; i < activeBlockList.Count; i++)
		{
			int index = activeBlockList[i];
			CreateAroundUnlockBlock(index);
		}
		for (int i = 0; i < activeBlockList.Count; i++)
		{
			int index = activeBlockList[i];
			CreateAroundEmptyBlock(index);
		}
	}

	/// <summary>
	/// 创建周围解锁模块
	/// </summary>
	private void CreateAroundUnlockBlock(int index)
	{
		// The four direct neighbours by index arithmetic: ±MapWidth steps a row and ±1 steps a
		// column. Indices missing from o_config_farm are skipped by CreateUnlockBlock.
		CreateUnlockBlock(index + GlobalDefine.MapWidth);
		CreateUnlockBlock(index - 1);
		CreateUnlockBlock(index + 1);
		CreateUnlockBlock(index - GlobalDefine.MapWidth);
	}

	private void CreateUnlockBlock(int index)
	{
		AutoConfig.sFarmConfig farmConfig;
		if (!Singleton<AutoConfig>.Instance.o_config_farm.TryGetValue(index, out farmConfig))
			return;
		int blockId = farmConfig._blockId;
		AutoConfig.o_config_block configBlock;
		if (!Singleton<AutoConfig>.Instance.o_config_block_map.TryGetValue(blockId, out configBlock))
			return;
		if (configBlock.blockType == AutoConfig.eBlockType.Empty)
			return;
		// The slot is offered only once enough blocks are open. For example, condition 5 with 4
		// open places nothing.
		if (configBlock.condition > Singleton<WorldMgr>.Instance.GetOpenBlockCount())
			return;
		WorldMgr mgr = Singleton<WorldMgr>.Instance;
		SceneBlock sceneBlock;
		// An existing non-Empty block, whether built or already a placeholder, is kept; only a
		// missing or Empty one gets replaced.
		if (mgr.GetBlock(index, out sceneBlock))
		{
			if (sceneBlock != null && sceneBlock.GetBlockType() != AutoConfig.eBlockType.Empty)
				return;
		}

		GameObject ob = LoadHelper.LoadRes<GameObject>("Block", "UnlockBlock");
		if (ob == null)
			return;
		GameObject go = Instantiate(ob);
		Transform trans = go.transform;
		trans.SetParent(blockParent, false);
		trans.localPosition = new Vector3(farmConfig._column * 5, 0, farmConfig._row * 5);
		UnlockBlock unlock = go.GetComponent<UnlockBlock>();
		unlock.SetIndex(index);
		unlock.SetBlockId(blockId);
		// The placeholder shows the config price and the level it requires.
		unlock.SetInitTextNum(farmConfig._price);
		unlock.SetLevel(configBlock.level);
		unlock.RefreshBlock();
		// The old Empty block is removed and destroyed only after the placeholder exists, so a
		// failed prefab load leaves it in place.
		if (mgr.GetBlock(index, out sceneBlock))
		{
			mgr.RemoveBlock(index);
			if (sceneBlock != null)
				Destroy(sceneBlock.gameObject);
		}
		mgr.AddBlock(index, unlock);
	}

	/// <summary>
	/// 创建周围的空模块
	/// </summary>
	private void CreateAroundEmptyBlock(int id)
	{
		// All eight surrounding cells, diagonals included, so every open block gets a filler
		// border one cell wide.
		CreateEmptyBlock(id + GlobalDefine.MapWidth - 1);
		CreateEmptyBlock(id + GlobalDefine.MapWidth);
		CreateEmptyBlock(id + GlobalDefine.MapWidth + 1);

		CreateEmptyBlock(id - 1);
		CreateEmptyBlock(id + 1);

		CreateEmptyBlock(id - GlobalDefine.MapWidth - 1);
		CreateEmptyBlock(id - GlobalDefine.MapWidth);
		CreateEmptyBlock(id - GlobalDefine.MapWidth + 1);
	}

	private void CreateEmptyBlock(int index)
	{
		// Any block already in WorldMgr, placeholder or built, keeps its cell.
		if (Singleton<WorldMgr>.Instance.HasBlock(index))
			return;
		AutoConfig.sFarmConfig farmConfig;
		if (!Singleton<AutoConfig>.Instance.o_config_farm.TryGetValue(index, out farmConfig))
			return;

		string blockTypeName = "Empty";
		GameObject emptyPrefab = LoadHelper.LoadRes<GameObject>("Block", blockTypeName);
		if (emptyPrefab == null)
			return;

		GameObject go = Instantiate(emptyPrefab);
		Transform trans = go.transform;
		trans.SetParent(blockParent, false);
		trans.name = blockTypeName;
		trans.localPosition = new Vector3(farmConfig._column * 5, 0.0f, farmConfig._row * 5);
		EmptyBlock sceneBlock = go.GetComponent<EmptyBlock>();
		Singleton<WorldMgr>.Instance.AddBlock(index, sceneBlock);
	}

	private void CreatePlayer()
	{
		GameObject playerPrefab = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.PrefabPlayer, "ScenePlayer");
		if (playerPrefab == null)
			return;

		GameObject player = Instantiate(playerPrefab);
		ScenePlayer comPlayer = player.GetComponent<ScenePlayer>();
		Singleton<WorldMgr>.Instance.SetPlayer(comPlayer);

		player.transform.SetParent(biologyParent, false);
		// Fixed start spot in biologyParent's local space.
		player.transform.localPosition = new Vector3(4, 1.3f, 48);

		OrbitCamera camera = Camera.main.GetComponent<OrbitCamera>();
		// Without an OrbitCamera on the main camera, the player is still created but nothing
		// follows it.
		if (camera == null)
			return;
		camera.SetFocus(player.transform);
	}

	private void AddBlockCallback(params object[] args)
	{
		// args[0] is the block index fired with AddBlock.
		int id = (int)args[0];
		SceneBlock sceneBlock;
		// Only an Unlock placeholder can be bought; anything else is logged and ignored.
		if (!Singleton<WorldMgr>.Instance.GetBlock(id, out sceneBlock)
			|| sceneBlock.GetBlockType() != AutoConfig.eBlockType.Unlock)
		{
			Debug.LogFormat("[SceneWorld:AddBlockCallback] BlockMap Not Has ID:{0}", id);
			return;
		}
		Singleton<WorldMgr>.Instance.RemoveBlock(id);
		Destroy(sceneBlock.gameObject);
		AutoConfig.sFarmConfig farmConfig;
		if (!Singleton<AutoConfig>.Instance.o_config_farm.TryGetValue(id, out farmConfig))
		{
			Debug.LogFormat("[SceneWorld:AddBlockCallback] BlockConfigMap Not Has ID:{0}", id);
			return;
		}

		// isNew makes CreateSingleBlock build it although the stored price does not match yet. The
		// refresh then adds placeholders and fillers around the new block.
		CreateSingleBlock(farmConfig, true);
		RefreshUnlockBlock();

		// Fired only after the new block and its neighbours exist, carrying the same index.
		Singleton<EventSystem>.Instance.Fire(eEventType.AddBlockComplete, id);
	}
}
