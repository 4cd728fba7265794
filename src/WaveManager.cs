/*
 * Builds each wave from a template and hands it to every spawner. GenerateWave gives each enemy
 * type a count that grows linearly after its start wave. SpawnWave passes the same contents to all
 * spawners and shortens their spawn delay as the wave number nears the victory wave.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;



public class WaveManager : MonoBehaviour
{
    [System.Serializable]
    public class WaveContents
    {
        public List<EnemyUnit> enemies;
    }
    [System.Serializable]
    public class EnemyUnit
    {
        public GameObject enemyPrefab;
        public int unitCount;
    }
    [System.Serializable]
    public class WaveTemplate
    {
        public List<EnemyTemplate> enemies;
    }
    [System.Serializable]
    public class EnemyTemplate
    {
        public GameObject enemyPrefab;

        public float multiplier;
        public int startWave;
    }
    public WaveTemplate waveTemplate;
    public EnemySpawner[] enemySpawners;
    public void SpawnWave(int curWaveNumber)
    {
        WaveContents wc = GenerateWave(curWaveNumber);
        for (int i = 0; i < enemySpawners.Length; i++)
        {
            enemySpawners[i].SpawnWave(wc);
            // The delay factor is 1.1 minus progress, so wave 5 of 10 gives 0.6 times the base
            // delay and the victory wave gives 0.1. The float cast avoids integer division.
            enemySpawners[i].curSpawnDelay = enemySpawners[i].spawnDelay * (1.1f-((float)curWaveNumber/GameManager.instance.victoryWave));
        }
    }
    public WaveContents GenerateWave(int curWave)
    {
        WaveContents wc = new WaveContents();
        wc.enemies = new List<EnemyUnit>();
        for (int i = 0; i < waveTemplate.enemies.Count; i++)
        {
            EnemyUnit w = new EnemyUnit();
            w.enemyPrefab = waveTemplate.enemies[i].enemyPrefab;
            // Count is the number of waves past startWave times the multiplier, rounded, and it
            // stays 0 up to startWave. For example, wave 7 with start 2 and multiplier 1.2 gives
            // 6. Types with count 0 are still added.
            w.unitCount = Mathf.RoundToInt(Mathf.Max(curWave-waveTemplate.enemies[i].startWave,0) *waveTemplate.enemies[i].multiplier);
            wc.enemies.Add(w);
        }
        return wc;
    }
}
