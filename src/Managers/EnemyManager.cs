/*
 * Spawns trucks and helicopters through one shared Spawn routine. It samples the navmesh near
 * points spawnDistance away from the hero and records each instance in the list for its kind. The
 * count properties prune destroyed entries before counting, so callers learn how many enemies
 * remain without subscribing to any destroyed event.
 */
using System.Collections.Generic;
using Controllers;
using UnityEngine;
using UnityEngine.AI;

namespace Managers
{
    /// <summary>
    /// Spawns the military trucks and helicopters a finished mission calls in, and counts those
    /// still in the world.
    /// </summary>
    public class EnemyManager : MonoBehaviour
    {
        public static EnemyManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<EnemyManager>();
                }

                return instance;
            }
        }

        /// <summary>
        /// Pruning happens only when the count is read, so the list can hold destroyed entries
        /// between reads.
        /// </summary>
        public int TrucksCount
        {
            get
            {
                // Destroyed objects compare equal to null.
                trucks.RemoveAll(truck => truck == null);
                return trucks.Count;
            }
        }

        public int HelicoptersCount
        {
            get
            {
                helicopters.RemoveAll(helicopter => helicopter == null);
                return helicopters.Count;
            }
        }

        [SerializeField] private GameObject militaryTruckPrefab;
        [SerializeField] private GameObject helicopterPrefab;
        /// <summary>
        /// spawnDistance is how far from the hero each candidate point lies. spawnRadius is how far
        /// from that point SamplePosition may search for the navmesh.
        /// </summary>
        [SerializeField] private float spawnDistance = 50;
        [SerializeField] private float spawnRadius = 50;

        private List<GameObject> trucks = new List<GameObject>();
        private List<GameObject> helicopters = new List<GameObject>();

        private static EnemyManager instance;

        public void SpawnMilitaryTruck()
        {
            Spawn(militaryTruckPrefab, trucks);
        }

        public void SpawnHelicopter()
        {
            Spawn(helicopterPrefab, helicopters);
        }

        /// <summary>
        /// Tries behind, ahead, left and right of the hero, as WantedLevelManager does; if all
        /// four miss the navmesh nothing spawns.
        /// </summary>
        private void Spawn(GameObject prefab, List<GameObject> spawned)
        {
            Transform playerTransform = PlayerController.instance.transform;
            // Behind the hero is tried first, so it wins whenever the navmesh is reachable there.
            Vector3[] directions = { -playerTransform.forward, playerTransform.forward, -playerTransform.right, playerTransform.right };
            NavMeshHit hit;

            foreach (Vector3 direction in directions)
            {
                // With the hero at the origin facing +Z and spawnDistance 50, the first candidate
                // is (0,0,-50). If no navmesh lies within spawnRadius of it, (0,0,50) is tried
                // next.
                if (NavMesh.SamplePosition(playerTransform.position + direction * spawnDistance, out hit, spawnRadius, NavMesh.AllAreas))
                {
                    // The enemy appears on the sampled navmesh point with identity rotation, and
                    // the loop stops at the first success.
                    spawned.Add(Instantiate(prefab, hit.position, Quaternion.identity));
                    return;
                }
            }

            // After a failure nothing is added, so the counts stay as they were.
            Debug.LogError("No navmesh point to spawn " + prefab.name);
        }
    }
}
