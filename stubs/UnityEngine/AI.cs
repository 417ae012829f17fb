// Stand-in for Unity's UnityEngine.AI: a NavMeshAgent that walks in a straight line over the
// ground plane (x and z) toward its destination at its speed, turning to face where it walks, on
// the walkable surface (the top of the Default-layer colliders, the world, within a step of one
// voxel up or down; its path ends where that surface does), and a NavMeshSurface whose
// BuildNavMesh only records that it ran.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        bool hasPath;
        Vector3 target;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        public Vector3 velocity { get; private set; }

        public Vector3 destination
        {
            get => hasPath ? target : transform.position;
            set => SetDestination(value);
        }

        /// <summary>Distance left on the ground plane; 0 without a path.</summary>
        public float remainingDistance => hasPath ? Flat(target - transform.position).magnitude : 0;

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) return false;
            this.target = target;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        /// <summary>The surface under the point, looked for from a step above it; none inside a wall.</summary>
        static float? Surface(Vector3 p) =>
            Physics.Raycast(p + Vector3.up * 1.01f, Vector3.down, out var hit, 100, 1) && hit.distance > 0 ? hit.point.y : (float?)null;

        /// <summary>An agent turned on is placed on the surface below it.</summary>
        void OnEnable()
        {
            if (Surface(transform.position) is float y) transform.position = new Vector3(transform.position.x, y, transform.position.z);
        }

        void Update()
        {
            velocity = Vector3.zero;
            var left = remainingDistance - stoppingDistance;
            if (!hasPath || isStopped || left <= 0 || Time.deltaTime <= 0) return;
            var direction = Flat(target - transform.position).normalized;
            var step = Mathf.Min(speed * Time.deltaTime, left);
            var next = transform.position + direction * step;
            if (!(Surface(next) is float y) || Mathf.Abs(y - next.y) > 1)
            {
                ResetPath();
                return;
            }
            next.y = y;
            transform.position = next;
            transform.rotation = Quaternion.LookRotation(direction);
            velocity = direction * (step / Time.deltaTime);
        }
    }

    public class NavMeshSurface : MonoBehaviour
    {
        /// <summary>How many times BuildNavMesh ran (a record for tests).</summary>
        public int buildCount { get; private set; }

        public void BuildNavMesh() => buildCount++;
    }
}
