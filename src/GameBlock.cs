/*
 * Marks a block as a game area; initialisation and trigger entry both do nothing.
 */
using UnityEngine;

//游戏区域
public class GameBlock : SceneBlock
{
    protected override void SetBlockType()
    {
        _blockType = AutoConfig.eBlockType.Game;
    }

    protected override void InitBlock()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
    }
}
