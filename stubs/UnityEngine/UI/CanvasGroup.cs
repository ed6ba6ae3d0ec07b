// Stand-in for UnityEngine.CanvasGroup: group alpha, stored (DOFade tweens it).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
