/*
 * Keeps cutscenes by name and plays one at a time on the shared coroutine host.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cutscene
{
    public class CutsceneManager
    {
        private readonly Dictionary<string, CutsceneController> _cutscenes = new Dictionary<string, CutsceneController>();
        public bool IsPlayingCutscene { get; private set; }
        
        public void AddCutscene(CutsceneController controller)
        {
            // A duplicate name is ignored, so the first controller registered under a name stays.
            if (!_cutscenes.ContainsKey(controller.cutsceneName))
            {
                _cutscenes.Add(controller.cutsceneName, controller);
            }
        }

        /// <summary>
        /// Removes whatever controller is stored under this controller's name, even if it is a
        /// different instance.
        /// </summary>
        public void RemoveCutscene(CutsceneController controller)
        {
            if (_cutscenes.ContainsKey(controller.cutsceneName))
            {
                _cutscenes.Remove(controller.cutsceneName);
            }
        }

        /// <summary>
        /// If a cutscene is already playing or the name is unknown, nothing plays and onComplete is
        /// never called.
        /// </summary>
        public void PlayCutscene(string name, Action onComplete)
        {
            if (IsPlayingCutscene)
            {
                return;
            }
            
            if (_cutscenes.TryGetValue(name, out var cutscene))
            {
                Game.CoroutineHelper.Run(InternalPlay(cutscene, onComplete));
            }
        }

        private IEnumerator InternalPlay(CutsceneController cutscene, Action onComplete)
        {
            // Unity runs a started coroutine up to its first yield straight away, so the flag is
            // already set when Run returns.
            IsPlayingCutscene = true;

            yield return cutscene.Play();
            
            IsPlayingCutscene = false;
                
            onComplete?.Invoke();
        }
    }
}
