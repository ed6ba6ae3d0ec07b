/*
 * Bridge block that turns itself 90 degrees around Y when the block at index minus one or index
 * plus one exists and is not an Empty block.
 */
using UnityEngine;

public class BridgeBlock : SceneBlock
{
    protected override void SetBlockType()
    {
        _blockType = AutoConfig.eBlockType.Bridge;
    }

    protected override void InitBlock()
    {
        //地块左方不是空地块或者右方不是空地块，则旋转90度
        var leftBlockIndex = _index - 1;
        var rightBlockIndex = _index + 1;
        if ((Singleton<WorldMgr>.Instance.GetBlock(leftBlockIndex, out var leftBlock) &&
             leftBlock.GetBlockType() != AutoConfig.eBlockType.Empty) ||
            (Singleton<WorldMgr>.Instance.GetBlock(rightBlockIndex, out var rightBlock) &&
             rightBlock.GetBlockType() != AutoConfig.eBlockType.Empty))
        {
            transform.Rotate(0, 90, 0);
        }
    }
}
