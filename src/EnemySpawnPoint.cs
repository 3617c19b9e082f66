/*
 * Spawns enemies around this point from a coroutine while keeping the number alive at or below
 * maxEnemyCount. Each spawn picks a grunt or an elite at random, plays the spawn effect at a
 * random spot, and then creates the enemy there. The enemy's death event lowers the live count,
 * which lets spawning resume. The first spawn happens at once, and each later one waits ten
 * seconds.
 */
using System.Collections;
using Interface;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class EnemySpawnPoint : MonoBehaviour
{
    private const float EliteNormalEnemySpawnRatio = 0.7f;
    private const float EnemySpawnTimeGap = 10;

    public enum SpawnType
    {
        NormalEnemy,
        EliteEnemy
    }

    public float maxEnemyCount = 10;
    public float spawnRadius = 10;
    [HideInInspector]
    public AssetReference enemyGrunt;
    [HideInInspector]
    public AssetReference enemyElite;
    [HideInInspector]
    public AssetReference spawnEffect;
    [HideInInspector]
    public Transform model;

    private int _spawnedCounter;

    private void Awake()
    {
        _spawnedCounter = 0;
        model.gameObject.SetActive(false);
    }

    private IEnumerator Start()
    {
        var firstTime = true;
        while (enabled)
        {
            // At the cap the loop only waits one frame and checks again, so the ten-second gap
            // starts only after a slot frees up.
            if (_spawnedCounter >= maxEnemyCount)
            {
                yield return null;
            }
            else
            {
                if (!firstTime)
                {
                    yield return new WaitForSeconds(EnemySpawnTimeGap);
                }

                firstTime = false;

                // The count rises before the enemy loads, so the slot is held for the whole
                // asynchronous load.
                _spawnedCounter++;
                var spawnType = GetRandomType();
                var reference = GetReference(spawnType);
                var position = GetRandomPosition();

                yield return spawnEffect.InstantiateAsync(position, Quaternion.identity);

                var opHandle = reference.InstantiateAsync(position, Quaternion.identity);

                yield return opHandle;

                // The spawned prefab must carry an IDamageable; its death gives the slot back.
                opHandle.Result.GetComponent<IDamageable>().OnDeathEvent += () => _spawnedCounter--;
            }
        }
    }

    private Vector3 GetRandomPosition()
    {
        Vector2 dir = Random.insideUnitCircle.normalized;
        // Negative distances flip the direction, so the spawn ends up between 0 and spawnRadius
        // from the centre on the ground plane. For example, with radius 10 a dist of -4 places the
        // enemy 4 units on the side opposite dir.
        float dist = Random.Range(-spawnRadius, spawnRadius);

        var offset = new Vector3(dir.x, 0, dir.y) * dist;

        return transform.position + offset;
    }

    private AssetReference GetReference(SpawnType type)
    {
        switch (type)
        {
            case SpawnType.NormalEnemy:
                return enemyGrunt;
            case SpawnType.EliteEnemy:
                return enemyElite;
        }
        return null;
    }

    private SpawnType GetRandomType()
    {
        // A roll above 0.7 gives an elite, so about 30% of spawns are elites.
        return Random.Range(0f, 1f) > EliteNormalEnemySpawnRatio ? SpawnType.EliteEnemy : SpawnType.NormalEnemy;
    }

    private void OnDrawGizmosSelected() => Gizmos.DrawWireSphere(transform.position, spawnRadius);
}
