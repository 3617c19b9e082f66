// Stand-in for UnityEngine's animation, audio, particles, camera, input, prefs and gizmos.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private List<(int trigger, float time, string method, string argument)> _events = new List<(int, float, string, string)>();
        private List<(float time, string method, string argument)> _pending = new List<(float, string, string)>();
        private Dictionary<int, bool> _bools = new Dictionary<int, bool>();

        public static int StringToHash(string name) => name.Aggregate(17, (hash, c) => unchecked(hash * 31 + c));

        /// <summary>
        /// Stand-in only: a clip event of the clip that the trigger starts, as the clip asset holds it.
        /// </summary>
        public void AddEvent(string trigger, float time, string method, string argument) =>
            _events.Add((StringToHash(trigger), time, method, argument));

        public void SetTrigger(int id)
        {
            _pending = _events.Where(e => e.trigger == id).Select(e => (Time.time + e.time, e.method, e.argument)).ToList();
        }

        public void SetBool(int id, bool value) => _bools[id] = value;

        private void Update()
        {
            while (_pending.Count > 0 && _pending[0].time <= Time.time + 1e-5f)
            {
                var due = _pending[0];
                _pending.RemoveAt(0);
                gameObject.SendMessage(due.method, due.argument);
            }
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        /// <summary>
        /// In this stub PlayOneShot only logs the clip's name, or "null", and plays no sound, where
        /// Unity plays the clip once on this source.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Debug.Log("PlayOneShot " + (clip == null ? "null" : clip.name));
    }

    public class ParticleSystem : Component
    {
        public float duration { get; set; } = 1f;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.Live().OfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        /// <summary>
        /// A fixed top-down view of the ground plane: 20 pixels a unit around the middle of a
        /// 1920 x 1080 screen, with the height as the depth.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) =>
            new Vector3(960 + (position.x - transform.position.x) * 20, 540 + (position.z - transform.position.z) * 20, transform.position.y - position.y);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Stand-in only: the file that keeps the prefs.
        /// </summary>
        public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "playerprefs.txt");

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Read().TryGetValue(key, out var value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetFloat(string key, float value)
        {
            var prefs = Read();
            prefs[key] = value.ToString("R", CultureInfo.InvariantCulture);
            // Each SetFloat writes the whole file at once, whereas Unity keeps changed prefs in
            // memory until PlayerPrefs.Save is called or the program quits.
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }

        private static Dictionary<string, string> Read() =>
            File.Exists(path)
                ? File.ReadAllLines(path).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
                : new Dictionary<string, string>();
    }

    public static class Input
    {
        private static HashSet<string> _held = new HashSet<string>();
        private static HashSet<string> _before = new HashSet<string>();

        public static bool anyKeyDown => _held.Any(k => !_before.Contains(k));

        /// <summary>
        /// A name that no key has simply gives false here, unlike Unity, which throws an
        /// ArgumentException for an unknown key name.
        /// </summary>
        public static bool GetKeyDown(string name) => _held.Contains(name) && !_before.Contains(name);

        internal static bool IsHeld(string name, bool frameBefore) => (frameBefore ? _before : _held).Contains(name);

        internal static void NextFrame(params string[] held)
        {
            _before = _held;
            _held = new HashSet<string>(held);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// Draws nothing in this stub, where Unity draws the wire sphere in the editor's scene
        /// view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        private float _playedAt = -1;

        public double duration { get; set; }

        public event Action<PlayableDirector> stopped;

        /// <summary>
        /// Play only records Time.time here and evaluates no timeline: Update raises stopped once
        /// duration seconds of scaled game time have passed. In Unity, duration is read-only and
        /// comes from the playable asset, not from the caller.
        /// </summary>
        public void Play() => _playedAt = Time.time;

        private void Update()
        {
            if (_playedAt < 0 || Time.time - _playedAt + 1e-5f < duration) return;
            _playedAt = -1;
            stopped?.Invoke(this);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float fillAmount { get; set; } = 1f;
    }
}

namespace TMPro
{
    // Stand-in for TextMesh Pro's UI text.
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text { get; set; } = "";
    }
}
