// Stand-in for Unity's Rigidbody and Collision: a body that PhysicsWorld moves by its velocity, and the collision message argument.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic;

        /// <summary>World units a second; PhysicsWorld applies it each fixed step unless the body is kinematic.</summary>
        public Vector3 velocity { get; set; }

        public Rigidbody()
        {
            PhysicsWorld.bodies.Add(this);
        }
    }

    /// <summary>What OnCollisionEnter/Stay/Exit receive: the other side of the contact.</summary>
    public class Collision
    {
        internal Collision(Collider other)
        {
            Rigidbody body = other.attachedRigidbody;
            gameObject = body != null ? body.gameObject : other.gameObject;
        }

        /// <summary>The other side's body object, else its collider's, as in Unity.</summary>
        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
    }
}
