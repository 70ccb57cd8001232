/*
 * Spawns waves of enemies that grow by one each time. Update counts down, and at zero it starts a
 * coroutine for the next wave and resets the timer to waveDelay. The coroutine places enemies one
 * by one, spawnDelay apart, at startPoint shifted up or down by up to yOffset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaveManager : MonoBehaviour
{
    [SerializeField] private GameObject enemy;
    [SerializeField] private Transform startPoint;
    
    [SerializeField] private float yOffset = 1f;
    [SerializeField] private float waveDelay = 20f;
    [SerializeField] private float spawnDelay = 0.5f;
    [SerializeField] private int startingNumberOfEnemies = 1;
    
    private int waveNumber = 0;

    private float countdown = 5f;

    private void Update()
    {
        if (countdown <= 0)
        {
            // With startingNumberOfEnemies 1, the first wave (about 5 s in) has 1 enemy, the next
            // 2.
            StartCoroutine(SpawnEnemy(startingNumberOfEnemies + waveNumber));
            countdown = waveDelay;
            waveNumber++;
        }
        countdown -= Time.deltaTime;
    }

    IEnumerator SpawnEnemy(int numberOfEnemies)
    {
        for (int i = 0; i < numberOfEnemies; i++)
        {
            Instantiate(enemy, startPoint.position + Vector3.up * Random.Range(-yOffset, yOffset), Quaternion.identity);
            yield return new WaitForSeconds(spawnDelay);
        }
    }
}
