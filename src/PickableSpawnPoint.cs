/*
 * Keeps at most one pickup at this point. A coroutine creates a health or skill pickup, waits
 * until the pickup's callback reports it taken, then waits ten seconds before creating another.
 * The first pickup appears at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class PickableSpawnPoint : MonoBehaviour
{
    private const int PickableSpawnTime = 10;
    private const float HealthSkillSpawnChanceRatio = 0.7f;

    public enum SpawnType
    {
        SkillCharger,
        HealthPortion
    }

    [HideInInspector]
    public AssetReference skillCharge;
    [HideInInspector]
    public AssetReference healthPortion;
    [HideInInspector]
    public Transform model;

    private bool hasPickable;

    private void Awake()
    {
        hasPickable = false;
    }

    private IEnumerator Start()
    {
        var firstTime = true;
        while (enabled)
        {
            // While the current pickup is still there, the loop waits one frame and checks again.
            if (hasPickable)
            {
                yield return null;
            }
            else
            {
                if (!firstTime)
                {
                    yield return new WaitForSeconds(PickableSpawnTime);
                }

                firstTime = false;

                // The flag is set before the asynchronous load, so the loop cannot start a second
                // spawn in the meantime.
                hasPickable = true;
                var spawnType = GetRandomType();
                var reference = GetReference(spawnType);

                var opHandle = reference.InstantiateAsync(transform.position, Quaternion.identity);

                yield return opHandle;

                // The spawned prefab must have an EntityPickable; picking it up clears the flag.
                opHandle.Result.GetComponent<EntityPickable>().SetCallback(() => hasPickable = false);
            }
        }

    }

    private SpawnType GetRandomType()
    {
        // A roll above 0.7 yields a skill charger, so about 70% of pickups are health.
        return Random.Range(0f, 1f) > HealthSkillSpawnChanceRatio
            ? SpawnType.SkillCharger
            : SpawnType.HealthPortion;
    }

    private AssetReference GetReference(SpawnType type)
    {
        switch (type)
        {
            case SpawnType.SkillCharger:
                return skillCharge;
            case SpawnType.HealthPortion:
                return healthPortion;
        }
        return null;
    }
}
