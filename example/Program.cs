/*
 * Runs the game from standard input and prints a text snapshot after each input line. Main
 * registers the scenes, listens to the log for "PlayOneShot " messages, loads "Start" and then
 * passes each non-blank line to Play. Play turns the line into frames, or into a button press
 * through Click, and ends with Screen. Screen reads the live objects in the scene and reports the
 * sounds and camera shakes gathered since the previous snapshot. Sounds and _impulses are the
 * state shared across calls, and Screen resets both, so each report covers only its own line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host: does the engine's part. It loads "Start", plays each typed line as frames, and prints
/// the screen as text after each line.
/// </summary>
public static class Program
{
    /// <summary>
    /// Sound names taken from the log since the last snapshot; Screen empties it after printing.
    /// </summary>
    private static readonly List<string> Sounds = new List<string>();
    /// <summary>
    /// The value of CinemachineImpulseSource.generated at the last snapshot, kept so only new
    /// shakes are reported.
    /// </summary>
    private static int _impulses;

    public static void Main()
    {
        Scenes.Register();
        Application.logMessageReceived += (message, _, _) =>
        {
            // 12 is the length of the "PlayOneShot " prefix, so only the sound name after it is
            // kept.
            if (message.StartsWith("PlayOneShot ")) Sounds.Add(message.Substring(12));
        };
        SceneManager.LoadScene("Start");
        Engine.Step();
        Engine.Step();
        Console.WriteLine(Screen("start"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Blank lines advance no frame and print nothing.
            if (line.Trim().Length == 0) continue;
            Console.WriteLine(Play(line));
        }

        Engine.Quit();
    }

    /// <summary>
    /// One typed line: `KEYS [N]`, `wait N` or `click BUTTON`, then a frame with no key. Returns
    /// the screen after it.
    /// </summary>
    public static string Play(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A trailing number is the frame count only when there are at least two words. "w 10"
        // gives 10 frames with keys ["w"], and "w d" gives one frame with both keys. A lone "5"
        // gives one frame with no key, because its number is still cut from the keys.
        var count = words.Length > 1 && int.TryParse(words[^1], out var n) ? n : 1;
        var keys = count == 1 && !int.TryParse(words[^1], out _) ? words : words[..^1];
        if (words[0] == "wait")
        {
            // wait passes its frames with no keys, and "wait" alone still passes one.
            keys = Array.Empty<string>();
        }
        else if (words[0] == "click")
        {
            if (!Click(words[1])) return $"> {line}\nno button '{words[1]}' on the open panel";
            // A click passes no keyed frame, so its effect shows after the single keyless frame
            // below.
            count = 0;
        }

        // A count of zero or less passes no keyed frames.
        for (var i = 0; i < count; i++) Engine.Step(keys);
        Engine.Step();
        return Screen(line);
    }

    /// <summary>
    /// The buttons of the open panel, wired as the scene's onClick lists would be.
    /// </summary>
    private static bool Click(string button)
    {
        // Without a UIManager, as in the Start scene, every click is refused.
        var ui = Object.FindObjectsOfType<UIManager>().FirstOrDefault();
        if (ui == null) return false;
        // Only the first open panel in the order win, lose, pause is used. With none open, the
        // HUD's pause is the only button. Names are matched case-sensitively.
        var buttons = ui.windPanel.root.activeSelf ? new Dictionary<string, Action> { ["restart"] = ui.windPanel.OnClickRestart, ["home"] = ui.windPanel.OnClickHome }
            : ui.losePanel.root.activeSelf ? new Dictionary<string, Action> { ["restart"] = ui.losePanel.OnClickRestart, ["home"] = ui.losePanel.OnClickHome }
            : ui.pausePanel.root.activeSelf ? new Dictionary<string, Action> { ["resume"] = ui.pausePanel.OnClickResume, ["home"] = ui.pausePanel.OnClickHome }
            : new Dictionary<string, Action> { ["pause"] = ui.battleHudPanel.OnClickPause };
        if (!buttons.TryGetValue(button, out var click)) return false;
        click();
        return true;
    }

    public static string Screen(string line)
    {
        // The header marks the game as paused whenever Time.timeScale is exactly 0.
        var lines = new List<string> { $"> {line}   [frame {Time.frameCount}, time {Time.time:F2}s{(Time.timeScale == 0 ? ", paused" : "")}]" };
        lines.Add("texts: " + string.Join(" | ", Object.FindObjectsOfType<TextMeshProUGUI>().Select(t => t.text)));
        var ui = Object.FindObjectsOfType<UIManager>().FirstOrDefault();
        if (ui != null)
        {
            var panels = new (string name, GameObject root)[] { ("pause", ui.pausePanel.root), ("win", ui.windPanel.root), ("lose", ui.losePanel.root) };
            var hud = ui.battleHudPanel;
            lines.Add($"cutscene: {(Game.CutsceneManager.IsPlayingCutscene ? "playing" : "none")}   panels open: {string.Join(", ", panels.Where(p => p.root.activeSelf).Select(p => p.name).DefaultIfEmpty("none"))}");
            lines.Add($"hud: health {hud.healthWidget.fill.fillAmount:F2}  dash {Lit(hud.dashWidget.hasChargeColor, hud.dashWidget.charge1, hud.dashWidget.charge2, hud.dashWidget.charge3)}  skill {Lit(hud.skillWidget.hasChargeColor, hud.skillWidget.charge1, hud.skillWidget.charge2, hud.skillWidget.charge3)}  timer {hud.goalWidget.text.text}  goals {Game.LevelManager.GoalCollected}/{LevelManager.GoalItemRequired}");
        }

        foreach (var player in Object.FindObjectsOfType<PlayerController>())
        {
            var movement = player.movement;
            var state = new[] { (movement.IsDashing, "dashing"), (movement.IsKnockingBack, "knocked back"), (player.health.IsDead, "dead"), (player.health.Invincible, "invincible"), (player.GetComponent<CharacterGoal>().CurrentGoalItem != null, "carrying a goal item") };
            lines.Add($"player {player.transform.position} facing {player.transform.forward} hp {player.health.CurrentHealth}/{player.health.MaxHealth} ability charges {player.combat.CurrentAbilityCharge} dash charges {movement.CurrentDashCharge} {string.Join(", ", state.Where(s => s.Item1).Select(s => s.Item2))}");
        }

        foreach (var enemy in Object.FindObjectsOfType<EnemyController>())
        {
            var health = enemy.GetComponent<CharacterHealth>();
            lines.Add($"enemy {enemy.name} {enemy.attackType} {enemy.transform.position} hp {health.CurrentHealth}/{health.MaxHealth}{(enemy.GetComponent<CharacterMovement>().IsKnockingBack ? " knocked back" : "")}");
        }

        foreach (var item in Object.FindObjectsOfType<GoalItem>())
        {
            var parent = item.transform.parent;
            lines.Add($"goal item {item.transform.position}{(parent == null ? "" : $" on {parent.name}")}");
        }

        foreach (var pickable in Object.FindObjectsOfType<EntityPickable>()) lines.Add($"pickup {pickable.type} {pickable.transform.position}");
        foreach (var prop in Object.FindObjectsOfType<EntityExplosion>()) lines.Add($"prop {prop.name} {prop.transform.position} hp {prop.health.CurrentHealth}/{prop.health.MaxHealth}");
        // Only bars that are shown and follow a source are listed, which leaves out the HUD's own
        // player health bar.
        foreach (var bar in Object.FindObjectsOfType<UI.HealthBarWidget>().Where(b => b.root.activeSelf && b.followSource)) lines.Add($"health bar {bar.fill.fillAmount:F2} (delayed {bar.delayFill.fillAmount:F2}) at {bar.transform.position}");
        foreach (var effect in Object.FindObjectsOfType<ParticleSystem>()) lines.Add($"effect {effect.name} {effect.transform.position}");

        var impulses = Cinemachine.CinemachineImpulseSource.generated - _impulses;
        _impulses = Cinemachine.CinemachineImpulseSource.generated;
        // Repeats are counted by name in first-heard order: dash, dash, click prints "dash x2,
        // click".
        lines.Add("sounds: " + string.Join(", ", Sounds.GroupBy(s => s).Select(g => g.Count() == 1 ? g.Key : $"{g.Key} x{g.Count()}").DefaultIfEmpty("none")) + (impulses > 0 ? $"   camera shakes: {impulses}" : ""));
        Sounds.Clear();
        return string.Join("\n", lines);
    }

    /// <summary>
    /// An icon counts as lit only if its color equals the charge color exactly; cyan, cyan, grey
    /// prints "●●○".
    /// </summary>
    private static string Lit(Color lit, params Image[] icons) => string.Concat(icons.Select(i => i.color == lit ? "●" : "○"));
}
