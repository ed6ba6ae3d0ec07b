// Stand-in for Unity's renderers and TextMesh: Renderer, SkinnedMeshRenderer, LineRenderer, TextMesh hold their values; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material material;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField]
        private Transform _rootBone;

        /// <summary>Stand-in for missing skinned art: with no bone set, the renderer's own transform.</summary>
        public Transform rootBone
        {
            get => _rootBone != null ? _rootBone : transform;
            set => _rootBone = value;
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[2];

        public int positionCount
        {
            get => _positions.Length;
            set => System.Array.Resize(ref _positions, value);
        }

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }
    }

    public class TextMesh : Component
    {
        public string text;
    }
}
