using System;
using UnityEngine;

/// <summary>
/// The enemies of one wanted level: which prefabs, how many at a time and how often.
/// </summary>
[Serializable]
public class SpawnList
{
    [SerializeField] private GameObject[] enemies;
    [SerializeField] private int maxEnemiesInTime;
    [SerializeField] private float spawnSpeed = 5;

    private int nextEnemie;

    public int GetMaxEnemiesInTime()
    {
        return maxEnemiesInTime;
    }

    public float GetSpawnSpeed()
    {
        return spawnSpeed;
    }

    /// <summary>
    /// Returns the prefabs in turn, starting again after the last one.
    /// </summary>
    public GameObject GetNextEnemie()
    {
        GameObject enemie = enemies[nextEnemie];
        nextEnemie = (nextEnemie + 1) % enemies.Length;
        return enemie;
    }

    public void AddMaxEnemies(int count)
    {
        maxEnemiesInTime += count;
    }
}
