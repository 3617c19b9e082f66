using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

/// <summary>
/// Plays one-shot sound effects loaded through Addressables, caching each clip by name so later
/// plays skip the load.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private readonly Dictionary<string, AudioClip> _cachedSfxClips = new();
    private AudioSource _sfxSource;

    private void Awake() => _sfxSource = GetComponent<AudioSource>();

    private void OnDestroy()
    {
        // Every cached clip came from LoadAssetAsync, so each one is released here.
        foreach (var clip in _cachedSfxClips)
        {
            Addressables.Release(clip.Value);
        }

        _cachedSfxClips.Clear();
    }

    public void PlaySfxAudio(string clipName, string suffix = "wav")
    {
        if (_cachedSfxClips.TryGetValue(clipName, out var cachedAudio))
        {
            PlaySfxAudio(cachedAudio);

            return;
        }

        // If the same name is requested again before this load finishes, a second load starts; the
        // check below keeps only the first result in the cache and releases the second.
        Addressables.LoadAssetAsync<AudioClip>($"sfx/{clipName}.{suffix}").Completed += op =>
        {
            if (!_cachedSfxClips.ContainsKey(clipName))
            {
                _cachedSfxClips.Add(clipName, op.Result);
            }
            else
            {
                Addressables.Release(op.Result);
            }

            PlaySfxAudio(op.Result);
        };
    }

    private void PlaySfxAudio(AudioClip clip) => _sfxSource.PlayOneShot(clip);
}
