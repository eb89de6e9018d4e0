/*
 * Runs enemy spawning tied to a wanted level that climbs from 0 toward maxWantedLevel as percents
 * build up. Each level picks its own SpawnList, which sets how many tracked enemies may be alive
 * at once and how often a spawn is tried. Update counts a timer down and spawns around the player
 * while the tracked list is under the cap. Destroyed enemies report back through a listener,
 * freeing a slot. At the top level, each kill asks that level's list to add 2 and rereads the cap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Managers 
{
    public class WantedLevelManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. Start reads the player instance, so the player's Awake must run before
        /// this Start.
        /// </summary>
        public static WantedLevelManager instance;

        /// <summary>
        /// Used as an index into spawnLists, so spawnLists needs at least maxWantedLevel + 1
        /// entries.
        /// </summary>
        private int maxWantedLevel = 9; 
        private int curWantedLevel;
        private int percentsForRaiseLevel;

        private List<ITargetable> spawnedEnemies = new List<ITargetable>();
        private Transform playerTransform;

        [SerializeField] private SpawnList[] spawnLists;
        private int maxEnemiesInTime;
        private float spawnSpeed = 5;
        [SerializeField] private float spawnRangeMin = 50;
        [SerializeField] private float spawnRadius = 50;
        private float spawnTimer = 0;

        private void Awake()
        {
            instance = this;

            UpdateSpawner();
        }

        private void Start()
        {
            playerTransform = Controllers.PlayerController.instance.transform;
        }

        /// <summary>
        /// Percents build up until they reach 100. The level then rises by one and the total resets
        /// to 0, so any excess is lost: 90 + 30 gives a level and drops the 20. At the top level
        /// the level no longer rises and the total is never reset.
        /// </summary>
        public void AddWantedPercents(int percents)
        {
            percentsForRaiseLevel += percents;
            if (percentsForRaiseLevel >= 100 && curWantedLevel != maxWantedLevel)
            {
                curWantedLevel++;
                // The int overload of Random.Range excludes max. At level 3 with min 10 and max
                // 20, the payout is 3 times a value from 10 to 19.
                GameManager.Instance.AddMoney(curWantedLevel * Random.Range(ShopManager.rewardsData[8].min, ShopManager.rewardsData[8].max));
                percentsForRaiseLevel = 0;

                UpdateSpawner();
                UiManager.Instance.ChangeWantedLevel(curWantedLevel);
            }
        }

        public void CheatLevel()
        {
        }

        private void UpdateSpawner()
        {
            // The list is cleared on each level change, so enemies spawned earlier stop counting
            // toward the new cap.
            spawnedEnemies.Clear();
            maxEnemiesInTime = spawnLists[curWantedLevel].GetMaxEnemiesInTime();
            spawnSpeed = spawnLists[curWantedLevel].GetSpawnSpeed();
        }

        private void Update()
        {
            // A cap of 0 turns spawning off for this level.
            if (maxEnemiesInTime != 0)
            {
                if (spawnTimer < 0)
                {
                    // The timer restarts even when the cap is full, so the next try comes a whole
                    // spawnSpeed later. Because it starts at 0, the first spawn happens one frame
                    // after a cap is set.
                    spawnTimer = spawnSpeed;
                    if (spawnedEnemies.Count < maxEnemiesInTime)
                        SpawnEnemie();
                }
                else spawnTimer -= Time.deltaTime;
            }
        }

        private void SpawnEnemie()
        {
            NavMeshHit outHit;
            // Tries four candidate points spawnRangeMin from the player, in this order: behind,
            // ahead, left, right. It takes the nearest NavMesh point within spawnRadius of each.
            // With both set to 50, a point 50 behind can land anywhere up to 50 from that spot. If
            // all four fail, it logs an error and spawns nothing.
            if (!NavMesh.SamplePosition(playerTransform.position + -playerTransform.forward * spawnRangeMin, out outHit, spawnRadius, NavMesh.AllAreas))
            {
                if(!NavMesh.SamplePosition(playerTransform.position + playerTransform.forward* spawnRangeMin, out outHit, spawnRadius, NavMesh.AllAreas))
                {
                    if(!NavMesh.SamplePosition(playerTransform.position + -playerTransform.right * spawnRangeMin, out outHit, spawnRadius, NavMesh.AllAreas))
                    {
                        if(!NavMesh.SamplePosition(playerTransform.position + playerTransform.right * spawnRangeMin, out outHit, spawnRadius, NavMesh.AllAreas))
                        {
                            Debug.LogError("Не удалось заспавнить. Не найдена точка на навмеше");
                            return;
                        }
                    }
                }
            }

            ITargetable enemie = Instantiate(spawnLists[curWantedLevel].GetNextEnemie(), outHit.position, Quaternion.identity).GetComponent<ITargetable>();
            enemie.AddListenerDestroyed(OnEnemyDestroyed);
            spawnedEnemies.Add(enemie);
        }

        /// <summary>
        /// Removing an enemy that was spawned before the last level change finds nothing, because
        /// that list was cleared.
        /// </summary>
        private void OnEnemyDestroyed(ITargetable enemie)
        {
            spawnedEnemies.Remove(enemie);
            if (curWantedLevel == maxWantedLevel)
            {
                spawnLists[maxWantedLevel].AddMaxEnemies(2);
                maxEnemiesInTime = spawnLists[curWantedLevel].GetMaxEnemiesInTime();
            }
        }
    }
}
