using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The farm grid: GlobalDefine.MapWidth (46) x MapHeight (11) cells of 5 units; index = row * 46 + col.
/// A cell's centre is at local (col * 5, 0, row * 5) under SceneWorld's block parent, which is where
/// SceneWorld puts the block; a position belongs to the cell whose centre is nearest.
/// </summary>
public static class GameUtils
{
    private const float CellSize = 5f;

    /// <summary>
    /// The block index under the player, or -1 when there is no player.
    /// </summary>
    public static int GetBlockIndex()
    {
        var player = Singleton<WorldMgr>.Instance.GetPlayer();
        if (player == null)
        {
            return -1;
        }
        return GetBlockIndex(player.transform.position);
    }

    /// <summary>
    /// The block index of a world position, or -1 when it lies outside the grid.
    /// </summary>
    public static int GetBlockIndex(Vector3 position)
    {
        var grid = GetGridParent();
        var local = grid != null ? grid.InverseTransformPoint(position) : position;
        int col = Mathf.RoundToInt(local.x / CellSize);
        int row = Mathf.RoundToInt(local.z / CellSize);
        if (col < 0 || col >= GlobalDefine.MapWidth || row < 0 || row >= GlobalDefine.MapHeight)
        {
            return -1;
        }
        return row * GlobalDefine.MapWidth + col;
    }

    /// <summary>
    /// The world position of block index's cell: the block's own position when it exists (true),
    /// else where its cell is (false).
    /// </summary>
    public static bool GetBlockPosition(int index, out Vector3 position)
    {
        var (x, y) = GetBlockXY(index);
        return GetBlockPosition(x, y, out position);
    }

    /// <summary>
    /// The same by column x and row y.
    /// </summary>
    public static bool GetBlockPosition(int x, int y, out Vector3 position)
    {
        if (x >= 0 && x < GlobalDefine.MapWidth
            && Singleton<WorldMgr>.Instance.GetBlock(y * GlobalDefine.MapWidth + x, out var block) && block != null)
        {
            position = block.transform.position;
            return true;
        }
        var local = new Vector3(x * CellSize, 0f, y * CellSize);
        var grid = GetGridParent();
        position = grid != null ? grid.TransformPoint(local) : local;
        return false;
    }

    /// <summary>
    /// Column x and row y of a block index: 95 gives (3, 2).
    /// </summary>
    public static (int x, int y) GetBlockXY(int index)
    {
        return (index % GlobalDefine.MapWidth, index / GlobalDefine.MapWidth);
    }

    /// <summary>
    /// SceneWorld's block parent, reached through any live block (WorldMgr keeps the world private);
    /// null before the first block is built.
    /// </summary>
    private static Transform GetGridParent()
    {
        foreach (var block in Singleton<WorldMgr>.Instance.GetBlockMap().Values)
        {
            if (block != null)
            {
                return block.transform.parent;
            }
        }
        return null;
    }
}
