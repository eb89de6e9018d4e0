using Controllers;
using UnityEngine;

namespace Managers
{
    /// <summary>
    /// Runs the missions: each puts a target pedestrian at the human waypoint farthest from the
    /// hero, and killing it ends the mission and starts the next.
    /// </summary>
    public class MissionManager : MonoBehaviour
    {
        public static MissionManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<MissionManager>();
                }

                return instance;
            }
        }

        public int MissionNumber { get; private set; } = 1;

        [SerializeField] private GameObject missionTargetPrefab;
        [SerializeField] private Arrow2D arrow;

        private static MissionManager instance;

        private void Start()
        {
            StartMission();
        }

        public void OnMissionTargetKill()
        {
            // OnMissionDone pays and spawns by the number of the mission just finished.
            GameManager.Instance.OnMissionDone();
            MissionNumber++;
            StartMission();
        }

        private void StartMission()
        {
            // The farthest human waypoint, so that the target is sought out and not already in the crosshair.
            var comparer = new DistanceComparer(PlayerController.instance.transform.position);
            Transform waypoint = null;
            foreach (HumanWaypoint candidate in FindObjectsOfType<HumanWaypoint>())
            {
                if (waypoint == null || comparer.Compare(candidate.transform, waypoint) > 0)
                {
                    waypoint = candidate.transform;
                }
            }

            if (waypoint == null)
            {
                Debug.LogError("No human waypoint for the mission target");
                return;
            }

            GameObject target = Instantiate(missionTargetPrefab, waypoint.position, waypoint.rotation);
            arrow.targetTransform = target.transform;
            GameManager.Instance.OnMissionStart();
        }
    }
}
