// Stand-in for UnityEngine.Input: reports the one touch the host holds (EngineHost.SetTouch/ClearTouch).
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch? held;

        /// <summary>
        /// At most one touch here, unlike Unity, which counts every finger on the screen.
        /// </summary>
        public static int touchCount => held.HasValue ? 1 : 0;

        public static Touch GetTouch(int index)
        {
            if (index != 0 || !held.HasValue)
            {
                throw new System.ArgumentException("Index out of bounds.");
            }
            return held.Value;
        }
    }
}
