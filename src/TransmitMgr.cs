/*
 * Maps teleport button indices to block indices in registration order, so the nth RegisterTransmit
 * call defines button n. GetTransmitBlockIndex bounds-checks and yields -1 on failure.
 */
using System.Collections.Generic;
using UnityEngine;

public class TransmitMgr : Singleton<TransmitMgr>
{
    /// <summary>
    /// 注册传送阵按钮对应的块
    /// </summary>
    public void RegisterTransmit(int index)
    {
        _transmitBlockList.Add(index);
    }

    public bool GetTransmitBlockIndex(int index, out int blockIndex)
    {
        if (index < 0 || index >= _transmitBlockList.Count)
        {
            blockIndex = -1;
            return false;
        }

        blockIndex = _transmitBlockList[index];
        return true;
    }

    public bool IsTransmitBlockOpen(int btnIndex)
    {
        // There is no bounds check here, so a button index that was never registered throws
        // ArgumentOutOfRangeException.
        int index = _transmitBlockList[btnIndex];
        if (!Singleton<WorldMgr>.Instance.HasOpenBlock(index))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 缓存每个传送阵对应方块的index
    /// </summary>
    private readonly List<int> _transmitBlockList = new List<int>();
}
