/*
 * On Awake, instantiates one randomly picked cube prefab above each spawn point, parented to this
 * object.
 */
using UnityEngine;

namespace Managers
{
    public class CubesManagers : MonoBehaviour
    {
        [SerializeField]
        private Transform[] spawnPoints;
 
        [SerializeField]
        private GameObject[] cubes;
 
 
        void Awake()
        {
            foreach (var spawnPoint in spawnPoints)
            {
                // The int Random.Range excludes its max, so any cube index can be picked; each
                // cube sits 1.5 units up.
                Instantiate(cubes[Random.Range(0, cubes.Length)], 
                    spawnPoint.position + Vector3.up* 1.5f, 
                    Quaternion.identity, transform);
            }
        }
    }
}
