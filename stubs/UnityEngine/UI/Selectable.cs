// Stand-in for UnityEngine.UI selectables: Selectable and Button, driven by the pointer events the host sends.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable = true;

        /// <summary>The Image on the same object (the usual target graphic of a button), or null.</summary>
        public Image image => GetComponent<Image>();

        public bool IsInteractable() => interactable;

        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    /// <summary>A click (pointer click) invokes onClick while the button is active and interactable.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
                onClick.Invoke();
        }
    }
}
