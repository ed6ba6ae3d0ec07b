// Stand-in for UnityEngine.CanvasGroup: group alpha and flags, stored; interactable=false disables the Selectables under it.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
