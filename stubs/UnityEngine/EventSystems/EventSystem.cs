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
        public bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    /// <summary>A scene object only: pointer events are delivered by the host.</summary>
    public class EventSystem : UIBehaviour
    {
    }
}
