/*
 * Keeps the game-wide services as static properties that other scripts reach through Game. Awake
 * creates or finds each service, Start begins the level, and static helpers load scenes and store
 * the best-time record in PlayerPrefs.
 */
using Cutscene;
using Platform.Input;
using UnityEngine;
using UnityEngine.SceneManagement;
using Common;
using Common.Coroutine;
using Managers;

/// <summary>
/// Builds the shared managers in Awake, before every other script's Awake, so other components can
/// read them from their own Awake or later.
/// </summary>
[DefaultExecutionOrder(-100)]
public class Game : MonoBehaviour
{
    public static EventBus EventBus { get; private set; }
    public static PoolManager PoolManager { get; private set; }
    public static TimeManager TimeManager { get; private set; }
    public static LevelManager LevelManager { get; private set; }
    public static CutsceneManager CutsceneManager { get; private set; }
    public static AudioManager SoundManager { get; private set; }
    public static UIManager UIManager { get; private set; }
    public static CoroutineHelper CoroutineHelper { get; private set; }
    public static CustomPlayerAction PlayerAction { get; private set; }

    private void Awake()
    {
        Application.targetFrameRate = 60;
        EventBus = new EventBus();
        PoolManager = new PoolManager();
        TimeManager = new TimeManager();
        CutsceneManager = new CutsceneManager();
        // The audio, level and coroutine managers are looked up on child objects, so they must sit
        // under this object. The UI manager is found through the "UI" tag instead.
        SoundManager = GetComponentInChildren<AudioManager>();
        LevelManager = GetComponentInChildren<LevelManager>();
        UIManager = GameObject.FindGameObjectWithTag("UI").GetComponent<UIManager>();
        CoroutineHelper = GetComponentInChildren<CoroutineHelper>();
        // CoroutineHelper must be assigned before this line, because pool initialisation runs as a
        // coroutine on it.
        CoroutineHelper.Run(PoolManager.Init());
        PlayerAction = new CustomPlayerAction();
    }

    /// <summary>
    /// Start runs after every Awake in the scene, so the level begins only after listeners have
    /// subscribed.
    /// </summary>
    private void Start() => LevelManager.StartLevel();

    /// <summary>
    /// For example, level 1 loads the scene named Level_1.
    /// </summary>
    public static void LoadLevel(int level) => SceneManager.LoadScene($"Level_{level}");

    public static void LoadHome() => SceneManager.LoadScene("Start");

    public static void SetRecord(float record) => PlayerPrefs.SetFloat("record", record);

    /// <summary>
    /// A value of -1 means no record is saved; callers compare against it.
    /// </summary>
    public static float GetRecord() => PlayerPrefs.GetFloat("record", -1);
}
