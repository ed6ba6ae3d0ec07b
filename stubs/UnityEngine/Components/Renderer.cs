// Stand-in for Unity's renderers and TextMesh: Renderer, SkinnedMeshRenderer, LineRenderer, TextMesh hold their values; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material material;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        /// <summary>Stand-in for missing skinned art: the renderer's own transform.</summary>
        public Transform rootBone => transform;
    }

    /// <summary>Nothing reads a line's points, so SetPosition keeps none.</summary>
    public class LineRenderer : Renderer
    {
        public void SetPosition(int index, Vector3 position)
        {
        }
    }

    public class TextMesh : Component
    {
        public string text;
    }
}
