/*
 * Drives a level through scripted input to check the goal loop: goal items carried one at a time
 * to the receiver, the win after the third delivery, and the player's death leading to a loss.
 * Each test starts from Level.Load or Level.AfterCutscene, then asserts on scene components, the
 * recorded sound names, the stored record and logged errors after fixed waits.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class GoalTests
{
    /// <summary>
    /// Teleports the player onto the target rather than walking there, then waits five steps so the
    /// overlap can trigger a pickup or delivery.
    /// </summary>
    private static void WalkTo(Component target)
    {
        Level.Player.transform.position = target.transform.position;
        Level.Play("wait 5");
    }

    [Fact]
    public void ThreeHandedInGoalItemsWinAndKeepTheRecord()
    {
        Level.Load();
        // With the prefs file deleted no record exists, so this win must carry the new-record tag.
        File.Delete(PlayerPrefs.path);
        Level.AfterCutscene();
        var goal = Level.Player.GetComponent<CharacterGoal>();
        var receiver = Level.One<GoalReceiver>();
        var items = Level.All<GoalItem>();

        WalkTo(items[0]);
        Assert.Same(items[0], goal.CurrentGoalItem);
        Assert.Contains("pick_up", Level.Sounds);
        // Touching a second item while carrying one leaves the carried item unchanged, so only one
        // is held at a time.
        WalkTo(items[1]);
        Assert.Same(items[0], goal.CurrentGoalItem);
        Level.Play("wait 60");
        Assert.Equal(goal.goalFollowPoint.transform.position, items[0].transform.position);

        foreach (var item in items)
        {
            WalkTo(item);
            WalkTo(receiver);
        }

        Assert.Equal(3, Game.LevelManager.GoalCollected);
        Assert.Equal(3, Level.Sounds.Count(s => s == "collect_goal"));
        Assert.Equal(receiver.goalFollow, items.Select(i => i.transform.parent));
        // Sampled as the win cutscene starts; the later equality proves the timer stops once the
        // level ends.
        var time = Game.LevelManager.LevelDuration;
        Assert.True(Game.CutsceneManager.IsPlayingCutscene);
        Level.Play("wait 130");
        Assert.Equal(time, Game.LevelManager.LevelDuration);
        var ui = Level.One<UIManager>();
        Assert.True(ui.windPanel.root.activeSelf);
        Assert.True(ui.windPanel.newRecordTag.activeSelf);
        Assert.Equal("本次用时:" + CommonUtil.FormatRecord(time), ui.windPanel.currentRecordText.text);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(time, Game.GetRecord());

        Level.Play("click home", "wait 1");
        Assert.Equal("最速纪录: " + CommonUtil.FormatRecord(time), Level.One<TextMeshProUGUI>().text);
        Assert.Empty(Level.Errors);
    }

    [Fact]
    public void SlowerWinKeepsTheStoredRecordAndRestartLoadsTheLevelAfresh()
    {
        Level.AfterCutscene();
        // The test expects the stored 0.25 to beat this run, so the tag stays hidden and 0.25 is
        // kept.
        Game.SetRecord(0.25f);
        Game.LevelManager.EndLevel(true);
        Level.Play("wait 130");
        var ui = Level.One<UIManager>();
        Assert.True(ui.windPanel.root.activeSelf);
        Assert.False(ui.windPanel.newRecordTag.activeSelf);
        Assert.Equal(0.25f, Game.GetRecord());

        Level.Play("click restart", "wait 1");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Game.CutsceneManager.IsPlayingCutscene);
        Assert.Equal(3, Level.All<GoalItem>().Length);
    }

    [Fact]
    public void PlayersDeathLosesOnceAndStopsTime()
    {
        Level.AfterCutscene();
        var player = Level.Player;
        player.health.TakeDamage(1000);
        Assert.False(player.gameObject.activeSelf);
        Assert.True(Game.CutsceneManager.IsPlayingCutscene);
        // Ending with a win after the death must not override the loss: the lose panel shows, the
        // win panel stays hidden.
        Game.LevelManager.EndLevel(true);
        var time = Game.LevelManager.LevelDuration;
        Level.Play("wait 130");
        var ui = Level.One<UIManager>();
        Assert.True(ui.losePanel.root.activeSelf);
        Assert.False(ui.windPanel.root.activeSelf);
        Assert.Contains("lose", Level.All<TextMeshProUGUI>().Select(t => t.text));
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(time, Game.LevelManager.LevelDuration);
        Assert.Equal(new[] { "death", "lose" }, Level.Sounds);

        Level.Play("click restart", "wait 1");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(100, Level.Player.health.CurrentHealth);
    }
}
