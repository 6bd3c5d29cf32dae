// Stand-in for the Unity engine's NavMeshAgent: walks straight to its destination at its speed each frame.
namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : MonoBehaviour
    {
        Vector3 m_Destination;
        bool m_HasPath;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public int avoidancePriority { get; set; } = 50;
        public bool pathPending { get { return false; } }

        public Vector3 destination { get { return m_Destination; } set { SetDestination(value); } }

        public float remainingDistance { get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            m_Destination = newPosition;
            m_HasPath = false;
            return true;
        }

        void Update()
        {
            if (!m_HasPath) return;
            Vector3 here = transform.position;
            Vector3 to = m_Destination - here;
            float left = to.magnitude, step = speed * Time.deltaTime;
            // This stub moves straight to the destination and ignores stoppingDistance,
            // acceleration and the NavMesh, while Unity's agent follows a computed path.
            transform.position = step >= left - 1e-5f ? m_Destination : here + to * (step / left);
        }
    }
}
