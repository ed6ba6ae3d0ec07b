// Stand-in for UnityEngine.MonoBehaviour: a script whose life-cycle methods the engine loop calls by name, and its coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>awoken: Awake ran; started: Start ran; enabledSent: OnEnable sent and OnDisable not yet.</summary>
        internal bool awoken, started, enabledSent;

        /// <summary>This script's FixedUpdate, Update and LateUpdate (null where it has none), found when it wakes.</summary>
        internal System.Reflection.MethodInfo[] loop;

        /// <summary>
        /// Runs the routine at once up to its first yield, then resumes it each frame. It stops when this object is
        /// destroyed or deactivated, not when this component is disabled. On an inactive object it logs an error and does not start.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(c => c == routine);

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(c => c.routine == routine);

        public void StopAllCoroutines() => Coroutines.Stop(c => ReferenceEquals(c.owner, this));
    }

    /// <summary>Marks a static method Unity would call at load; here it is an attribute only and nothing calls it.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }
}
