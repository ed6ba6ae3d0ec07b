// Stand-in for UnityEngine.UI toggles: Toggle (isOn, onValueChanged, group) and ToggleGroup.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A click flips isOn while active and interactable. A change of isOn invokes onValueChanged.</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        ToggleEvent _onValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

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
                _onValueChanged.Invoke(value);
            }
        }

        /// <summary>While the toggle is enabled and in a group, turning it on turns the group's other toggles off.</summary>
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                    m_Group.toggles.Remove(this);
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    m_Group.toggles.Add(this);
                    if (m_IsOn)
                        m_Group.TurnOthersOff(this);
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null && !m_Group.toggles.Contains(this))
                m_Group.toggles.Add(this);
        }

        protected override void OnDisable()
        {
            if (m_Group != null)
                m_Group.toggles.Remove(this);
            base.OnDisable();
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
