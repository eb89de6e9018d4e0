// Plain stand-in for the Unity engine (UnityEngine.AI): navigation. Geometry is simple: the navmesh is the whole ground plane y = 0,
// paths are straight lines on it, and an agent walks straight to its destination on the plane.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public struct NavMeshHit
    {
        public Vector3 position;
        public bool hit;
        public float distance;
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // The point of the plane straight below or above sourcePosition, when it is within maxDistance.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // areaMask is ignored here, unlike Unity, which samples only the areas that the mask
            // names.
            float distance = MathF.Abs(sourcePosition.y);
            hit = distance <= maxDistance
                ? new NavMeshHit { position = new Vector3(sourcePosition.x, 0f, sourcePosition.z), hit = true, distance = distance }
                : default;
            return hit.hit;
        }

        /// <summary>
        /// Always succeeds with a two-corner path and ignores areaMask, whereas Unity returns
        /// false, or sets a partial or invalid status, when no full path exists.
        /// </summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { new Vector3(sourcePosition.x, 0f, sourcePosition.z), new Vector3(targetPosition.x, 0f, targetPosition.z) };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        [NonSerialized] public bool isStopped;
        [NonSerialized] private Vector3 destination;

        [field: NonSerialized] public bool hasPath { get; private set; }
        [field: NonSerialized] public NavMeshPathStatus pathStatus { get; private set; }
        [field: NonSerialized] public Vector3 velocity { get; private set; }
        [field: NonSerialized] public Vector3 desiredVelocity { get; private set; }
        /// <summary>
        /// Always false here, while in Unity it is true until a requested path has been computed.
        /// </summary>
        public bool pathPending => false;

        public float remainingDistance => hasPath ? Flat(destination - transform.position).magnitude : 0f;

        // False and ignored while the agent is disabled or inactive.
        public bool SetDestination(Vector3 target)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }
            destination = Flat(target);
            hasPath = true;
            pathStatus = NavMeshPathStatus.PathComplete;
            return true;
        }

        public void Stop()
        {
            isStopped = true;
        }

        public void Resume()
        {
            isStopped = false;
        }

        private void Update()
        {
            Vector3 way = Flat(destination - transform.position);
            float distance = way.magnitude;
            if (!hasPath || distance <= stoppingDistance || distance == 0f)
            {
                velocity = desiredVelocity = Vector3.zero;
                return;
            }
            Vector3 direction = way / distance;
            desiredVelocity = direction * speed;
            velocity = isStopped ? Vector3.zero : desiredVelocity;
            if (!isStopped)
            {
                transform.position = Flat(transform.position) + direction * MathF.Min(speed * Time.deltaTime, distance);
                transform.rotation = Quaternion.LookRotation(direction);
            }
        }

        private void OnDisable()
        {
            hasPath = false;
            velocity = desiredVelocity = Vector3.zero;
        }

        private static Vector3 Flat(Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }
    }
}
