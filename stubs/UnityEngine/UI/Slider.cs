// Stand-in for UnityEngine.UI.Slider: a clamped value; the fill is not redrawn.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public RectTransform fillRect;
        [SerializeField] float m_Value;

        /// <summary>Clamped to 0..1 (the game never changes the range).</summary>
        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }
    }
}
