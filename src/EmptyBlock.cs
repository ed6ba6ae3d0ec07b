/*
 * Marks a block as empty; it loads nothing and only holds four serialized AirWalls transforms.
 */
using UnityEngine;

//空白区域
public class EmptyBlock : SceneBlock
{
    [SerializeField] private Transform[] AirWalls = new Transform[4];

    protected override void SetBlockType()
    {
        _blockType = AutoConfig.eBlockType.Empty;
    }

    protected override void InitBlock()
    {
    }
}
