// Stand-in for UnityEngine.UI graphics: Graphic, Text and Image keep their values; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        MiddleLeft,
        MiddleCenter
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        /// <summary>Would size the rect to the graphic's own size; nothing is drawn here, so it does nothing.</summary>
        public virtual void SetNativeSize()
        {
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public TextAnchor alignment;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }
}
