// Stand-in for Unity's colliders: Collider, BoxCollider and CharacterController as world-space boxes for PhysicsWorld.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal readonly int id;

        protected Collider()
        {
            id = PhysicsWorld.Add(this);
        }

        /// <summary>The Rigidbody on this object or its nearest ancestor, as in Unity.</summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>Half size in the collider's own space, before scale.</summary>
        internal abstract Vector3 LocalHalfSize { get; }

        internal virtual Vector3 LocalCenter => Vector3.zero;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalHalfSize => size * 0.5f;
        internal override Vector3 LocalCenter => center;
    }

    /// <summary>An upright box of its radius and height. It moves its transform with no gravity; solid colliders block it.</summary>
    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;

        internal override Vector3 LocalHalfSize => new Vector3(radius, Mathf.Max(height * 0.5f, radius), radius);

        /// <summary>Moves by speed * Time.deltaTime, along x then z, so that it slides along a solid collider that stops it
        /// (PhysicsWorld.Move), and reports grounded (the world here is flat).</summary>
        public bool SimpleMove(Vector3 speed)
        {
            PhysicsWorld.Move(this, speed * Time.deltaTime);
            return true;
        }
    }
}
