/*
 * Spawns networked enemies at random points around this object's position. SpawnWave starts a
 * coroutine that expands a wave's entries into one list of prefabs, then spawns them in random
 * order with random pauses between them. Each enemy goes through Spawn, which places it and
 * registers it with Netcode.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

public class EnemySpawner : MonoBehaviour
{
    //how close to spawn enemies
    public float spawnRadius = 4f;
    public float spawnDelay = 3f;
    [HideInInspector]
    public float curSpawnDelay;

    private void Start()
    {
        curSpawnDelay = spawnDelay;
    }

    private void Update()
    {
        
    }

    //summons specified enemy near spawn location
    public void Spawn(GameObject x)
    {
        //random point inside circle (radius 1).
        Vector2 random = Random.insideUnitCircle;
        // insideUnitCircle gives a point in a flat disc, and its y value is used as the Z offset
        // so enemies spread across the ground plane; for example (0.5, -0.25) times a radius of 4
        // gives an offset of (2, 0, -1).
        Vector3 spawnLocation = new Vector3(random.x, 0, random.y) * spawnRadius;

        GameObject spawnedEnemy = Instantiate(x, transform.position + spawnLocation, quaternion.identity);
        // The prefab must carry a NetworkObject, and Netcode only allows Spawn on the server or
        // host, so this only replicates to clients when called there.
        spawnedEnemy.GetComponent<NetworkObject>().Spawn();
    }

    public void SpawnWave(WaveManager.WaveContents wave)
    {
        StartCoroutine(SpawnWaveDelayed(wave));
    }

    private IEnumerator SpawnWaveDelayed(WaveManager.WaveContents wave)
    {
        // A wave with 2 of prefab A and 1 of prefab B becomes [A, A, B], one list entry per unit.
        List<GameObject> enemiesToSpawn = new();
        for(int i = 0; i < wave.enemies.Count; i++)
        {
            for(int j = 0; j < wave.enemies[i].unitCount; j++)
            {
                enemiesToSpawn.Add(wave.enemies[i].enemyPrefab);
            }
        }
        
        while(enemiesToSpawn.Count > 0)
        {
            int myIndex = Random.Range(0, enemiesToSpawn.Count);
            Spawn(enemiesToSpawn[myIndex]);
            // Removing the chosen index means every unit is spawned exactly once, in shuffled
            // order.
            enemiesToSpawn.RemoveAt(myIndex);
            // Waits between 0 and curSpawnDelay seconds, so 0 to 3 seconds with the default, and
            // this wait also follows the last spawn.
            yield return new WaitForSeconds(Random.value * curSpawnDelay);
        }
    }
}
