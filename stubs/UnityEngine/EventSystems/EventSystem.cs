// Stand-in for UnityEngine.EventSystems: the EventSystem component and the UIBehaviour base of every UI component.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components. OnEnable/OnDisable are virtual so that derived UI types can extend them.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>True while the component is enabled and its object is active in the hierarchy.</summary>
        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    /// <summary>
    /// Holds nothing but <see cref="current"/>: the last enabled EventSystem. Pointer events are delivered by the host.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this)
                current = null;
            base.OnDisable();
        }
    }
}
