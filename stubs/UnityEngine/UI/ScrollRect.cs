// Stand-in for UnityEngine.UI.ScrollRect and InputField: stored values only, nothing scrolls or edits.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
    }

    /// <summary>The host's `type` command sets text.</summary>
    public class InputField : Selectable
    {
        public string text = "";
    }
}
