/*
 * Covers the start screen and what a fresh level sets up: the best-time label with and without a
 * stored record, any key starting the level, the opening cutscene, goal item spawning and when the
 * timer starts, sound effects loaded on first use, and the pool's handout and return rules.
 */
using System;
using System.IO;
using System.Linq;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartScreenShowsTheRecordAndAnyKeyLoadsTheLevel()
    {
        // Loading before and after deleting the prefs file makes the label render with no stored
        // record.
        Level.Load("Start");
        File.Delete(PlayerPrefs.path);
        Level.Load("Start");
        Assert.Equal("最速纪录: 无", Level.One<TextMeshProUGUI>().text);

        Game.SetRecord(31.5f);
        Level.Load("Start");
        // 31.5 seconds formats as 00:00:31:500, with milliseconds as the last field.
        Assert.Equal("最速纪录: 00:00:31:500", Level.One<TextMeshProUGUI>().text);

        Level.Play("x");
        Assert.NotNull(Level.Player);
        Assert.Empty(Level.Errors);
    }

    [Fact]
    public void LevelStartPlaysTheCutsceneSpawnsThreeGoalItemsAndStartsTheTimerAfterIt()
    {
        Level.Load();
        Assert.True(Game.CutsceneManager.IsPlayingCutscene);
        // Each of the three items must sit on a spawner, all at different positions.
        var spawners = GameObject.FindGameObjectsWithTag("GoalSpawner").Select(s => s.transform.position).ToList();
        var items = Level.All<GoalItem>();
        Assert.Equal(3, items.Length);
        Assert.All(items, item => Assert.Contains(item.transform.position, spawners));
        Assert.Equal(3, items.Select(i => i.transform.position).Distinct().Count());

        // The timer stays at 0 through 150 waits; 58 more end the cutscene with about half a
        // second counted.
        Level.Play("wait 150");
        Assert.Equal(0, Game.LevelManager.LevelDuration);
        Level.Play("wait 58");
        Assert.False(Game.CutsceneManager.IsPlayingCutscene);
        Assert.InRange(Game.LevelManager.LevelDuration, 0.4f, 0.6f);
        Assert.Equal(CommonUtil.FormatRecord(Game.LevelManager.LevelDuration), Level.One<TimerWidget>().text.text);
        Assert.Empty(Level.Errors);
    }

    [Fact]
    public void SoundEffectsAreLoadedOnceThenPlayedFromTheCache()
    {
        Level.Load();
        // The first request plays nothing until a step passes; the repeat plays at once, showing
        // the clip was cached.
        Game.SoundManager.PlaySfxAudio("win");
        Assert.Empty(Level.Sounds);
        Engine.Step();
        Assert.Equal(new[] { "win" }, Level.Sounds);
        Game.SoundManager.PlaySfxAudio("win");
        Assert.Equal(new[] { "win", "win" }, Level.Sounds);

        // An unknown name logs an error naming the path it looked for.
        Game.SoundManager.PlaySfxAudio("missing");
        Engine.Step();
        Assert.Contains(Level.Errors, e => e.Contains("sfx/missing.wav"));
    }

    [Fact]
    public void PoolHandsOutInstancesAndTakesThemBackForReuse()
    {
        Level.Load();
        var first = Game.PoolManager.GetGameObject("Projectile", new Vector3(1, 0, 2));
        Assert.True(first.activeSelf);
        Assert.Equal(new Vector3(1, 0, 2), first.transform.position);
        Assert.True(Game.PoolManager.IsObjectInPool(first));

        // A freed instance is deactivated and handed out next; once it is taken again, the
        // following request yields a different object.
        Game.PoolManager.FreeGameObject(first);
        Assert.False(first.activeSelf);
        Assert.Same(first, Game.PoolManager.GetGameObject("Projectile", Vector3.zero));
        Assert.NotSame(first, Game.PoolManager.GetGameObject("Projectile", Vector3.zero));

        // Unknown pool names and objects the pool never produced both throw.
        Assert.Throws<SystemException>(() => Game.PoolManager.GetGameObject("Unknown", Vector3.zero));
        Assert.Throws<SystemException>(() => Game.PoolManager.FreeGameObject(new GameObject("stranger")));

        // An instance still held when the scene changes is destroyed with the scene.
        Game.PoolManager.FreeGameObject(first);
        var taken = Game.PoolManager.GetGameObject("Projectile", Vector3.zero);
        SceneManager.LoadScene("Start");
        Engine.Step();
        Assert.True(taken == null);
    }
}
