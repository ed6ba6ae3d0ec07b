//草地区域
public class GrassBlock : SceneBlock
{
    protected override void SetBlockType()
    {
        _blockType = AutoConfig.eBlockType.Grass;
    }

    /// <summary>
    /// Grass blocks load no content when initialised.
    /// </summary>
    protected override void InitBlock()
    {
    }
}
