/*
 * Removes a particle effect after its duration, releasing it through Addressables when it was
 * created that way and destroying it otherwise.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleAutoDestroy : MonoBehaviour
{
    private ParticleSystem target;

    private void Awake()
    {
        target = GetComponent<ParticleSystem>();
    }

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(target.duration);
        if (!Addressables.ReleaseInstance(gameObject))
            Destroy(gameObject);
    }
}
