// Stand-in for UnityEngine.UI.Slider: a clamped value with a change event; the fill is not redrawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        public float minValue = 0f;
        public float maxValue = 1f;
        public RectTransform fillRect;
        [SerializeField] float m_Value;
        SliderEvent _onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        /// <summary>Clamped to minValue..maxValue; a change invokes onValueChanged with the new value.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value)
                    return;
                m_Value = v;
                _onValueChanged.Invoke(v);
            }
        }
    }
}
