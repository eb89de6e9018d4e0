using Controllers;
using UnityEngine;

namespace Managers
{
    /// <summary>
    /// Picks the pedestrians' next waypoints and parks the cars left behind.
    /// </summary>
    public class TrafficManager : MonoBehaviour
    {
        public static TrafficManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<TrafficManager>();
                }

                return instance;
            }
        }

        // Keeps a pedestrian standing on a waypoint from choosing that same one again.
        [SerializeField] private float minWaypointDistance = 2f;

        private HumanWaypoint[] humanWaypoints;

        private static TrafficManager instance;

        /// <summary>
        /// The nearest human waypoint ahead of position along direction, or null when none is.
        /// </summary>
        public Transform GetNextHumanWaypoint(Vector3 position, Vector3 direction)
        {
            // Looked up on first use, since pedestrians may ask before this Start; the waypoints
            // live in the location, which outlasts the scene.
            if (humanWaypoints == null || humanWaypoints.Length == 0)
            {
                humanWaypoints = FindObjectsOfType<HumanWaypoint>();
            }

            Transform nearest = null;
            float nearestDistSquared = float.MaxValue;
            float minDistSquared = minWaypointDistance * minWaypointDistance;

            foreach (HumanWaypoint waypoint in humanWaypoints)
            {
                Vector3 offset = waypoint.transform.position - position;
                float distSquared = offset.sqrMagnitude;
                if (Vector3.Dot(offset, direction) > 0f && distSquared > minDistSquared && distSquared < nearestDistSquared)
                {
                    nearest = waypoint.transform;
                    nearestDistSquared = distSquared;
                }
            }

            return nearest;
        }

        /// <summary>
        /// A car that nobody drives holds its brake in its own FixedUpdate, from its first step.
        /// </summary>
        public void MakeCarParked(CarController car)
        {
            car.isAiControling = false;
            car.isPlayerControlling = false;
        }
    }
}
