/*
 * Wraps a PlayableDirector as a cutscene registered with the cutscene manager; Play is a coroutine
 * that starts playback and yields each frame until the director's stopped event clears the playing
 * flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

[RequireComponent(typeof(PlayableDirector))]
public class CutsceneController : MonoBehaviour
{
    public string cutsceneName;

    private PlayableDirector _director;
    private bool _isPlaying;

    private void Awake()
    {
        _director = GetComponent<PlayableDirector>();
        _director.stopped += OnCutsceneCompleted;
        Game.CutsceneManager.AddCutscene(this);
    }

    private void OnDestroy()
    {
        _director.stopped -= OnCutsceneCompleted;
        Game.CutsceneManager.RemoveCutscene(this);
    }

    private void OnCutsceneCompleted(PlayableDirector director)
    {
        // Clearing the flag ends the wait loop in Play.
        _isPlaying = false;
    }

    public IEnumerator Play()
    {
        _isPlaying = true;
        _director.Play();
        while (_isPlaying)
        {
            yield return null;
        }
    }
}
