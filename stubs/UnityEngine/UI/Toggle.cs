// Stand-in for UnityEngine.UI toggles: Toggle (isOn, onValueChanged, group) and ToggleGroup.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A click flips isOn while active and interactable. A change of isOn invokes onValueChanged; turning it on turns off
    /// the other enabled toggles of its group (m_Group, set by the prefab).
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group = null;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                if (value && m_Group != null)
                    m_Group.TurnOthersOff(this);
                onValueChanged.Invoke(value);
            }
        }

        protected override void OnEnable()
        {
            if (m_Group != null)
                m_Group.toggles.Add(this);
        }

        protected override void OnDisable()
        {
            if (m_Group != null)
                m_Group.toggles.Remove(this);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        internal void TurnOthersOff(Toggle on)
        {
            foreach (var toggle in toggles.ToArray())
            {
                if (toggle != on)
                    toggle.isOn = false;
            }
        }
    }
}
