/*
 * Draws a mini-map of the farm world and lets the player jump between transmit points. CreateMap
 * builds one cell per drawable block and stores it in _mapGrids by block index. Every later step
 * looks cells up there: Update moves the player marker onto the current block's cell,
 * ShowUnlockEffect pulses the cheapest unlockable block, and MoveMapPosition scrolls Content to
 * centre the player horizontally. The buttons teleport the player to an open transmit block and
 * close the view.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MapView : LayerBase
{
    [SerializeField] private Transform Content;
    [SerializeField] private Transform MapGrids;
    [SerializeField] private Transform imgPlayer;
    [SerializeField] private Button[] Buttons;
    /// <summary>
    /// Map cells keyed by block index (y * MapWidth + x); filled only by CreateMap and read by
    /// Update, ShowUnlockEffect and MoveMapPosition.
    /// </summary>
    private readonly Dictionary<int, Transform> _mapGrids = new Dictionary<int, Transform>();

    /// <summary>
    /// Cell size in MapGrids local units: the cell for column x, row y sits at (x * 36, y * 36), so
    /// x=3, y=2 gives (108, 72).
    /// </summary>
    private readonly float GridHeight = 36f;

    private readonly float GridWidth = 36f;

    protected override void InitUI()
    {
        // CreateMap must come first, because the three calls after it look cells up in _mapGrids.
        CreateMap();
        RefreshButton();
        ShowUnlockEffect();
        MoveMapPosition();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Each time the view is shown again, the cheapest unlock target is re-chosen and the map
        // is recentred on the player.
        ShowUnlockEffect();
        MoveMapPosition();
    }

    protected override void InitEvent()
    {
    }

    /// <summary>
    /// Each frame, reparents the player marker to the cell of the player's current block and zeroes
    /// its offset; if that block has no cell, the marker stays where it was.
    /// </summary>
    private void Update()
    {
        var idx = GameUtils.GetBlockIndex();
        if (_mapGrids.TryGetValue(idx, out var grid))
        {
            imgPlayer.SetParent(grid, false);
            imgPlayer.localPosition = Vector3.zero;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops the looping fade tween, which ShowUnlockEffect tags with this view as its id.
        DOTween.Kill(this);
    }

    /// <summary>
    /// Visits every grid position row by row and skips any position that has no world block, no
    /// farm config, no block config for the farm config's _blockId, or an Empty world block. An
    /// Unlock block gets a plain blockUnlock cell. Any other block gets a background sprite and
    /// then an icon chosen by its configured type.
    /// </summary>
    private void CreateMap()
    {
        var grid = AssetBundleMgr.LoadRes<GameObject>(AssetBundlePath.UIComponent, "MapGrid");
        var farmCfgMap = Singleton<AutoConfig>.Instance.o_config_farm;
        var blockCfgMap = Singleton<AutoConfig>.Instance.o_config_block_map;
        for (var y = 0; y < GlobalDefine.MapHeight; y++)
        for (var x = 0; x < GlobalDefine.MapWidth; x++)
        {
            // Row-major index: with a MapWidth of 10, x=3 and y=2 give 23. The same index keys
            // WorldMgr blocks, farm config and _mapGrids.
            var index = y * GlobalDefine.MapWidth + x;
            if (!Singleton<WorldMgr>.Instance.GetBlock(index, out var sceneBlock)) continue;
            if (!farmCfgMap.TryGetValue(index, out var farmCfg) ||
                !blockCfgMap.TryGetValue(farmCfg._blockId, out var blockCfg))
                continue;
            if (sceneBlock.GetBlockType() == AutoConfig.eBlockType.Empty) continue;

            if (sceneBlock.GetBlockType() == AutoConfig.eBlockType.Unlock)
            {
                var spriteAdd = AssetBundleMgr.LoadResUI<Sprite>(eUIType.MapView, "blockUnlock");
                if (spriteAdd == null) continue;
                var obj = Instantiate(grid);
                // The CanvasGroup is what ShowUnlockEffect fades; the other cells get one too.
                obj.AddComponent<CanvasGroup>();
                obj.GetComponent<Image>().sprite = spriteAdd;
                obj.transform.SetParent(MapGrids, false);
                obj.transform.localPosition = new Vector3(x * GridWidth, y * GridHeight, 0);
                // Dictionary.Add throws on a key that is already present, so CreateMap may run
                // only once for each view instance.
                _mapGrids.Add(index, obj.transform);
                continue;
            }

            var blockType = blockCfg.blockType;
            // BlinkBox blocks borrow the Grass background. The switch below still uses the
            // configured type, so they get their own icon.
            if (blockCfg.blockType == AutoConfig.eBlockType.BlinkBox) blockType = AutoConfig.eBlockType.Grass;
            var nameBlock = Enum.GetName(typeof(AutoConfig.eBlockType), blockType);
            // The background sprite name is "block" plus the enum name, for example "blockGrass".
            var sprBlock = AssetBundleMgr.LoadResUI<Sprite>(eUIType.MapView, $"block{nameBlock}");
            // If the background sprite is missing, the block gets no cell at all and has no entry
            // in _mapGrids.
            if (sprBlock == null) continue;
            var goBlock = Instantiate(grid);
            goBlock.AddComponent<CanvasGroup>();
            goBlock.GetComponent<Image>().sprite = sprBlock;
            goBlock.transform.SetParent(MapGrids, false);
            goBlock.transform.localPosition = new Vector3(x * GridWidth, y * GridHeight, 0);
            _mapGrids.Add(index, goBlock.transform);

            // Inside this switch, continue ends the block's iteration early. The cell is already
            // added, so it stays with no icon.
            switch (blockCfg.blockType)
            {
                case AutoConfig.eBlockType.Plant:
                    // Maps the plant type to a plant id and then to its config; if either lookup
                    // fails, the cell has no fruit icon.
                    if (!Singleton<PlantMgr>.Instance.GetPlantId(blockCfg.plantType, out var plantId) ||
                        !Singleton<AutoConfig>.Instance.o_config_plant_map.TryGetValue(plantId, out var plantCfg)) continue;
                    var sprite = AssetBundleMgr.LoadRes<Sprite>(AssetBundlePath.PlantIcon, plantCfg.fruit.ToString());
                    var tf = goBlock.transform.Find("img");
                    tf.gameObject.SetActive(true);
                    tf.GetComponent<Image>().sprite = sprite;
                    break;

                case AutoConfig.eBlockType.Tree:
                    // Tree sprites are named by the tree type's integer value, for example
                    // "Tree2".
                    var sprTree = AssetBundleMgr.LoadResUI<Sprite>(eUIType.MapView, $"Tree{(int) blockCfg.treeType}");
                    if (sprTree == null) continue;
                    var imgObj = new GameObject();
                    var img = imgObj.AddComponent<Image>();
                    img.sprite = sprTree;
                    img.SetNativeSize();
                    imgObj.transform.SetParent(goBlock.transform, false);
                    break;

                default:
                {
                    // Unlike the background, this icon sprite is named by the bare enum name, with
                    // no "block" prefix.
                    var spr = AssetBundleMgr.LoadResUI<Sprite>(eUIType.MapView, Enum.GetName(typeof(AutoConfig.eBlockType), blockCfg.blockType));
                    if (spr == null) continue;
                    var iconObj = new GameObject();
                    var icon = iconObj.AddComponent<Image>();
                    icon.sprite = spr;
                    icon.SetNativeSize();
                    iconObj.transform.SetParent(goBlock.transform, false);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Finds the Unlock block with the lowest price among the cells. Because the comparison is
    /// strict, a tie keeps the first one met in dictionary order. When there is no Unlock block,
    /// unlockIndex stays -1, no cell matches, and no tween starts.
    /// </summary>
    private void ShowUnlockEffect()
    {
        var minPrice = float.MaxValue;
        var unlockIndex = -1;
        foreach (var kv in _mapGrids)
        {
            var index = kv.Key;
            if (!Singleton<WorldMgr>.Instance.GetBlock(index, out var sceneBlock)) continue;
            if (sceneBlock.GetBlockType() != AutoConfig.eBlockType.Unlock) continue;
            var priceNum = ((UnlockBlock) sceneBlock).GetPriceNum();
            if (priceNum >= minPrice) continue;
            minPrice = priceNum;
            unlockIndex = index;
        }

        // The old tween is killed first, so only one cell pulses at a time.
        DOTween.Kill(this);
        // Fades alpha to 0 over one second and back in yoyo, forever, giving a two-second pulse
        // until it is killed.
        if (_mapGrids.TryGetValue(unlockIndex, out var tf))
            tf.GetComponent<CanvasGroup>()
                .DOFade(0, 1.0f)
                .SetLoops(-1, LoopType.Yoyo)
                .SetId(this);
    }

    /// <summary>
    /// Shifts Content along world x so the player's cell lands at half the screen width. For
    /// example, with Screen.width 1080, Content at x 200 and the cell at x 900: 200 - 900 + 540 =
    /// -160, which moves the cell to 540.
    /// </summary>
    private void MoveMapPosition()
    {
        var idx = GameUtils.GetBlockIndex();
        if (_mapGrids.TryGetValue(idx, out var grid))
        {
            var posX = grid.position.x;
            var pos = Content.transform.position;
            pos.x = pos.x - posX + Screen.width / 2;
            Content.transform.position = pos;
        }
        else
        {
            // The fallback for a block without a cell uses where its cell would stand: its grid
            // column times the cell width inside MapGrids.
            var (x, y) = GameUtils.GetBlockXY(idx);
            var posX = MapGrids.TransformPoint(new Vector3(x * GridWidth, 0, 0)).x;
            var pos = Content.transform.position;
            pos.x = pos.x - posX + Screen.width / 2;
            Content.transform.position = pos;
        }
    }

    /// <summary>
    /// Button i stands for transmit slot i and is shown only when that slot is open. Each call adds
    /// another listener, so this should run once per view.
    /// </summary>
    private void RefreshButton()
    {
        for (var i = 0; i < Buttons.Length; i++)
        {
            var isOpen = Singleton<TransmitMgr>.Instance.IsTransmitBlockOpen(i);
            // A for loop shares one i across iterations, so the lambda captures this per-iteration
            // copy instead.
            var index = i;
            var btn = Buttons[i];
            btn.gameObject.SetActive(isOpen);
            btn.onClick.AddListener(() => { TransmitToBlock(index); });
        }
    }

    /// <summary>
    /// Targets the block one row above the slot's block (+MapWidth); with a MapWidth of 10, block
    /// 23 becomes 33. The player is placed at that block's position, lifted to WorldHight and moved
    /// 2 back on z. If either lookup fails, nothing happens and the map stays open.
    /// </summary>
    private void TransmitToBlock(int index)
    {
        if (!Singleton<TransmitMgr>.Instance.GetTransmitBlockIndex(index, out var blockIndex)) return;

        blockIndex = blockIndex + GlobalDefine.MapWidth;
        if (!Singleton<WorldMgr>.Instance.GetBlock(blockIndex, out var block)) return;

        var pos = block.transform.position;
        pos.y = GlobalDefine.WorldHight;
        pos.z -= 2;

        Singleton<WorldMgr>.Instance.TransmitPlayer(pos);
        Close();
    }
}
