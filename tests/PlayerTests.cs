/*
 * Checks the player's play in a level after its opening cutscene: turning and walking, dash
 * charges and their icons, melee and ability hits on a barrel, health limits and floating health
 * bars, an exploding barrel, pausing, and typed cheat sequences. Each test feeds keys and waits
 * through Level.Play, then asserts on positions, health values, sound names and particle objects
 * found in the scene.
 */
using System.Linq;
using System.Reflection;
using Cinemachine;
using Entity;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// Counts the icons tinted with the lit colour, which is how the tests read remaining charges
    /// off a charge widget.
    /// </summary>
    private static int Lit(Color lit, params UnityEngine.UI.Image[] icons) => icons.Count(i => i.color == lit);

    [Fact]
    public void PlayerTurnsWalksAndDashesWithThreeCharges()
    {
        Level.AfterCutscene();
        var player = Level.Player;
        // Holding d for forty steps must turn the player to face positive x and carry it to an x
        // between 2.5 and 3.5.
        Level.Play("d 40");
        Assert.True(Vector3.Angle(player.transform.forward, Vector3.right) < 1);
        Assert.InRange(player.transform.position.x, 2.5f, 3.5f);
        Assert.Contains("footstep", Level.Sounds);

        var dash = Level.One<DashChargeWidget>();
        var x = player.transform.position.x;
        // One dash spends a charge, leaving two of three icons lit, and covers about three units
        // over twelve waits.
        Level.Play("l");
        Assert.Equal(2, Lit(dash.hasChargeColor, dash.charge1, dash.charge2, dash.charge3));
        Level.Play("wait 12");
        Assert.InRange(player.transform.position.x, x + 2.9f, x + 3.3f);

        // Two more dashes use the last charges; a fourth press moves nothing, and only three dash
        // sounds play.
        Level.Play("l", "wait 12", "l", "wait 12");
        Assert.Equal(0, player.movement.CurrentDashCharge);
        x = player.transform.position.x;
        Level.Play("l", "wait 12");
        Assert.Equal(x, player.transform.position.x);
        Assert.Equal(3, Level.Sounds.Count(s => s == "dash"));
        // Sixty waits regain a single charge, one lit icon.
        Level.Play("wait 60");
        Assert.Equal(1, Lit(dash.hasChargeColor, dash.charge1, dash.charge2, dash.charge3));
    }

    [Fact]
    public void PressesAreTakenAtAFrameRateAboveThePhysicsRate()
    {
        Level.AfterCutscene();
        // A dash press must register even when frames outnumber physics steps, including one right
        // after a long wait; the finally block restores 60 for later tests.
        Application.targetFrameRate = 120;
        var movement = Level.Player.movement;
        try
        {
            Level.Play("l");
            Assert.True(movement.IsDashing);
            Level.Play("wait 40", "l");
            Assert.True(movement.IsDashing);
        }
        finally
        {
            Application.targetFrameRate = 60;
        }
    }

    [Fact]
    public void MeleeSwingHitsOnceWithDamageKnockbackSoundShakeAndParticle()
    {
        Level.AfterCutscene();
        var barrel = Level.Barrel;
        Level.Place(barrel, 1.5f);
        // Read first so the later check counts exactly one new camera shake.
        var shakes = CinemachineImpulseSource.generated;
        Level.Play("j", "wait 15");
        // The barrel holds 30 at full health, so 10 left means a single hit of 20 across the whole
        // swing.
        Assert.Equal(10, barrel.CurrentHealth);
        Assert.Equal(new[] { "sword_hit" }, Level.Sounds);
        Assert.Equal(shakes + 1, CinemachineImpulseSource.generated);
        Assert.Contains(Level.All<ParticleSystem>(), p => p.name == "HitSpark");
        Level.Play("wait 15");
        // Knockback leaves the barrel about 4.5 units from the player, and the spark is gone by
        // then.
        Assert.InRange(Vector3.Distance(barrel.transform.position, Level.Player.transform.position), 4.4f, 4.6f);
        Assert.DoesNotContain(Level.All<ParticleSystem>(), p => p.name == "HitSpark");

        Level.Place(barrel, 1.5f);
        Level.Play("j", "wait 20");
        Assert.Equal(10, barrel.CurrentHealth);
    }

    [Fact]
    public void AbilityNeedsAChargeAndBlastsOnlyWhatIsInFront()
    {
        Level.AfterCutscene();
        var barrel = Level.Barrel;
        Level.Place(barrel, 2);
        // With no ability charge the press leaves the barrel in front untouched.
        Level.Play("k", "wait 30");
        Assert.Equal(30, barrel.CurrentHealth);

        // The cheat refills charges; with the barrel behind at -2 the blast spends one charge and
        // shows its fire, yet does no damage.
        Level.Play("s", "u", "p", "p", "l", "y", "wait 30");
        Level.Place(barrel, -2);
        Level.Play("k", "wait 30");
        Assert.Equal(30, barrel.CurrentHealth);
        var skill = Level.One<SkillChargeWidget>();
        Assert.Equal(2, Lit(skill.hasChargeColor, skill.charge1, skill.charge2, skill.charge3));
        Assert.Contains(Level.All<ParticleSystem>(), p => p.name == "FireBlast");

        Level.Play("wait 30");
        // In front at 3 the blast removes all 30 health, leaving one of three charges.
        Level.Place(barrel, 3);
        Level.Play("k", "wait 30");
        Assert.Equal(0, barrel.CurrentHealth);
        Assert.Equal(1, Level.Player.combat.CurrentAbilityCharge);
    }

    [Fact]
    public void HealthStaysWithinItsMaximumAndBarsShowForThreeSeconds()
    {
        Level.AfterCutscene();
        var barrel = Level.Barrel;
        // Only bars bound to a source and currently visible count as shown.
        HealthBarWidget[] Shown() => Level.All<HealthBarWidget>().Where(b => b.followSource && b.root.activeSelf).ToArray();
        Assert.Empty(Shown());

        barrel.TakeDamage(10);
        Engine.Step();
        var bar = Assert.Single(Shown());
        // After 10 of 30 damage the main fill drops at once to 20/30 while the delayed fill lags
        // above 0.9 until forty waits pass.
        Assert.Equal(20f / 30, bar.fill.fillAmount, 3);
        Assert.True(bar.delayFill.fillAmount > 0.9f);
        Level.Play("wait 40");
        Assert.Equal(20f / 30, bar.delayFill.fillAmount, 3);
        // Restoring past the maximum clamps at 30 and returns true; at full health it returns
        // false.
        Assert.True(barrel.RestoreHealth(999));
        Assert.Equal(30, barrel.CurrentHealth);
        Assert.False(barrel.RestoreHealth(5));
        Level.Play("wait 190");
        Assert.Empty(Shown());

        var player = Level.Player;
        player.health.TakeDamage(25);
        Engine.Step();
        // 25 of the player's 100 leaves the HUD fill at 0.75.
        Assert.Equal(0.75f, Level.One<BattleHudPanel>().healthWidget.fill.fillAmount);

        var enemy = Level.All<EnemyController>()[0].GetComponent<CharacterHealth>();
        // A chance of 1 forces the drop, which must appear where the enemy died.
        enemy.onDeathDropChance = 1;
        var bars = Level.All<HealthBarWidget>().Length;
        enemy.TakeDamage(100);
        Assert.False(enemy.gameObject.activeSelf);
        Assert.Contains(Level.All<ParticleSystem>(), p => p.name == "DeathEffect");
        Assert.Contains(Level.All<EntityPickable>(), p => p.transform.position == enemy.transform.position);
        Level.Play("wait 60");
        Assert.Contains("death", Level.Sounds);
        // Unity's overloaded equality reports a destroyed object as null, so this proves the enemy
        // was destroyed along with its bar.
        Assert.True(enemy == null);
        Assert.Equal(bars - 1, Level.All<HealthBarWidget>().Length);

        // From 75 the hit of 100 gives -25; the extra 10 is ignored, and the death sound plays
        // once more, two with the enemy's.
        player.health.destroyMode = CharacterHealth.DestroyMode.Keep;
        player.health.TakeDamage(100);
        player.health.TakeDamage(10);
        Assert.Equal(-25, player.health.CurrentHealth);
        Assert.Equal(2, Level.Sounds.Count(s => s == "death"));
    }

    [Fact]
    public void HealthBarsFollowEntitiesWhenThePanelIsBuiltBeforeTheGame()
    {
        Level.Load("Start");
        EntityHealthPanel early = null;
        // The panel exists before the private BuildLevel runs and gets its prefab only afterwards;
        // both panels must still end with the same nonzero number of bars.
        SceneManager.AddScene("Panel first", () =>
        {
            early = new GameObject("Early").AddComponent<EntityHealthPanel>();
            early.root = early.gameObject;
            typeof(Scenes).GetMethod("BuildLevel", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            early.healthBarPrefab = GameObject.FindGameObjectWithTag("UI").GetComponent<UIManager>().entityHealthPanel.healthBarPrefab;
        });
        SceneManager.LoadScene("Panel first");
        Engine.Step();
        Engine.Step();
        var ui = Level.One<UIManager>().entityHealthPanel.root.transform;
        var bars = Level.All<HealthBarWidget>();
        Assert.NotEqual(0, bars.Count(b => b.transform.parent == ui));
        Assert.Equal(bars.Count(b => b.transform.parent == ui), bars.Count(b => b.transform.parent == early.transform));
    }

    [Fact]
    public void PropExplodesOnDeathWithAreaDamageAndKnockback()
    {
        Level.AfterCutscene();
        var barrel = Level.Barrel;
        var player = Level.Player;
        Level.Place(barrel, 2);
        // Ten leaves the barrel alive and the player unhurt; the next twenty destroys it, dealing
        // 30 to the player at once and knocking them back to about z = -3.
        barrel.TakeDamage(10);
        Level.Play("wait 10");
        Assert.Equal(100, player.health.CurrentHealth);

        barrel.TakeDamage(20);
        Assert.Equal(70, player.health.CurrentHealth);
        Assert.True(player.movement.IsKnockingBack);
        Assert.Contains(Level.All<ParticleSystem>(), p => p.name == "BarrelExplosion");
        Level.Play("wait 30");
        Assert.Contains("explosion", Level.Sounds);
        Assert.InRange(player.transform.position.z, -3.1f, -2.9f);
    }

    [Fact]
    public void PauseStopsTimeAndActionsUntilResumed()
    {
        Level.Load();
        // Escape during the opening cutscene opens nothing; after 200 waits it opens the pause
        // panel.
        Level.Play("escape");
        var ui = Level.One<UIManager>();
        Assert.False(ui.pausePanel.root.activeSelf);

        Level.Play("wait 200", "escape");
        Assert.True(ui.pausePanel.root.activeSelf);
        var timer = Game.LevelManager.LevelDuration;
        // While paused, movement and the timer stay frozen, so the player remains at the origin.
        Level.Play("d 30");
        Assert.Equal(timer, Game.LevelManager.LevelDuration);
        Assert.Equal(Vector3.zero, Level.Player.transform.position);
        Level.Play("escape");
        Assert.False(ui.pausePanel.root.activeSelf);

        Level.Play("click pause");
        Assert.Equal(0, Time.timeScale);
        Level.Play("click resume");
        Assert.Equal(1, Time.timeScale);
        // Going home from pause loads the start screen with time scale back at 1.
        Level.Play("Pause", "click home", "wait 1");
        Assert.Single(Level.All<StartPanel>());
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void CheatCodesSupplyAndToggleInvincibility()
    {
        Level.AfterCutscene();
        var player = Level.Player;
        player.health.TakeDamage(50);
        // An extra letter breaks the sequence, so health stays at 50; the exact sequence restores
        // health and fills both charge kinds to 3.
        Level.Play("s", "u", "x", "p", "p", "l", "y");
        Assert.Equal(50, player.health.CurrentHealth);
        Level.Play("s", "u", "p", "p", "l", "y");
        Assert.Equal(100, player.health.CurrentHealth);
        Assert.Equal(3, player.combat.CurrentAbilityCharge);
        Assert.Equal(3, player.movement.CurrentDashCharge);

        // This sequence toggles invincibility: damage and knockback are ignored until it is typed
        // again.
        Level.Play("wait 30", "s", "u", "p", "e", "r", "m", "a", "n");
        player.health.TakeDamage(50);
        player.movement.Knockback(Vector3.right, 3);
        Assert.Equal(100, player.health.CurrentHealth);
        Assert.False(player.movement.IsKnockingBack);

        Level.Play("s", "u", "p", "e", "r", "m", "a", "n");
        player.health.TakeDamage(50);
        Assert.Equal(50, player.health.CurrentHealth);
    }
}
