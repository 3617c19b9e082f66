/*
 * Runs a level's lifecycle. StartLevel plays the start cutscene and places goal items at randomly
 * chosen spawners. The timer runs only after that cutscene ends, and reaching GoalItemRequired
 * collected goals ends the level as a win. EndLevel stops the timer and plays a win or lose
 * cutscene, which then opens the matching panel. The started flag makes each of these calls take
 * effect only once per round.
 */
using System;
using System.Linq;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public const int GoalItemRequired = 3;

    private bool _gameStarted;
    private bool _timerActivated;

    public float LevelDuration { get; private set; }

    public int GoalCollected { get; private set; }

    public bool GameStarted => _gameStarted;

    private void Awake()
    {
        _gameStarted = false;
        _timerActivated = false;
        LevelDuration = 0;
    }

    private void Update() => UpdateTimer();

    public void StartLevel()
    {
        if (_gameStarted)
        {
            return;
        }

        _gameStarted = true;
        // The timer stays off during the start cutscene until OnStartCutsceneEnd switches it on.
        _timerActivated = false;
        Game.CutsceneManager.PlayCutscene("Start", OnStartCutsceneEnd);
        SpawnRandomGoalItem(GoalItemRequired);
    }

    public void EndLevel(bool win)
    {
        if (!_gameStarted)
        {
            return;
        }

        _gameStarted = false;
        _timerActivated = false;
        if (win)
        {
            Game.CutsceneManager.PlayCutscene("Win", OnWinCutsceneEnd);
        }
        else
        {
            Game.CutsceneManager.PlayCutscene("Lose", OnLoseCutsceneEnd);
        }
    }

    private void SpawnRandomGoalItem(int amount)
    {
        var rnd = new System.Random();
        // Shuffles the tagged spawners by random keys and takes the first amount of them. The
        // query is lazy, so Count and foreach each enumerate it and draw their own order.
        var spawnPoints = GameObject
            .FindGameObjectsWithTag("GoalSpawner")
            .OrderBy(x => rnd.Next())
            .Take(amount);

        // Having fewer tagged spawners than required throws.
        if (spawnPoints.Count() != amount)
        {
            throw new Exception("Spawn Point Does Not Match");
        }

        foreach (var point in spawnPoints)
        {
            point.GetComponent<GoalSpawnPoint>().SpawnGoalItem(OnGoalCollected);
        }
    }

    private void UpdateTimer()
    {
        if (!_timerActivated)
        {
            return;
        }

        LevelDuration += Time.deltaTime;
    }

    private void CheckIfLevelFinished()
    {
        // With three goals required, the third collected goal ends the level as a win.
        if (GoalCollected >= GoalItemRequired)
        {
            EndLevel(true);
        }
    }

    private void OnGoalCollected()
    {
        GoalCollected++;
        CheckIfLevelFinished();
    }

    private void OnStartCutsceneEnd() => _timerActivated = true;
    private void OnWinCutsceneEnd() => Game.UIManager.windPanel.Show();
    private void OnLoseCutsceneEnd() => Game.UIManager.losePanel.Show();
}
