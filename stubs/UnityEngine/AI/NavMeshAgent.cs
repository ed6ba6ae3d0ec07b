// Stand-in for Unity's NavMeshAgent: walks straight to its destination over flat ground (there is no navigation mesh).
namespace UnityEngine.AI
{
    /// <summary>
    /// Each frame, while enabled, moves its transform in the horizontal plane toward the destination at speed, facing the way
    /// it goes, and keeps its own height (as an agent stays on its mesh). A MonoBehaviour here so that the frame loop updates it.
    /// </summary>
    public class NavMeshAgent : MonoBehaviour
    {
        public float speed = 3.5f;
        private Vector3? _destination;

        public Vector3 destination
        {
            set => _destination = value;
        }

        public bool pathPending => false;

        /// <summary>Straight horizontal distance to the destination; 0 with no destination.</summary>
        public float remainingDistance => _destination is Vector3 d ? Flat(d - transform.position).magnitude : 0f;

        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        private void Update()
        {
            if (!(_destination is Vector3 target))
            {
                return;
            }
            Vector3 position = transform.position;
            Vector3 way = Flat(target - position);
            float distance = way.magnitude;
            if (distance <= 0f)
            {
                return;
            }
            float step = speed * Time.deltaTime;
            transform.position = distance <= step
                ? new Vector3(target.x, position.y, target.z)
                : position + way * (step / distance);
            transform.rotation = Quaternion.LookRotation(way);
        }
    }
}
