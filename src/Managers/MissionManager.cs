using Controllers;
using UnityEngine;

namespace Managers
{
    /// <summary>
    /// Runs the missions: each puts a target pedestrian ahead of the hero, and killing it ends
    /// the mission and starts the next.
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
            Transform playerTransform = PlayerController.instance.transform;
            Transform waypoint = TrafficManager.Instance.GetNextHumanWaypoint(playerTransform.position, playerTransform.forward);
            if (waypoint == null)
            {
                waypoint = TrafficManager.Instance.GetNextHumanWaypoint(playerTransform.position, -playerTransform.forward);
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
