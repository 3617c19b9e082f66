/*
 * Runs whole-level scenarios through the Level helper: loading, skipping the cutscene and
 * advancing play with "wait N" commands. Enemies are spawned by address ahead of the player.
 * Assertions then check enemy counts, the player's health, the recorded sound names and the named
 * particle objects left in the scene. Spawn feeds the CharacterHealth of each new enemy to the
 * tests, which read positions, combat charge and pickup state from it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

public class EnemyTests
{
    private static CharacterHealth Spawn(string address, float ahead)
    {
        var player = Level.Player.transform;
        // Places the enemy ahead distance units along the player's facing direction, so 5 puts it
        // within reach and 15 keeps it out of range.
        var handle = new AssetReference(address).InstantiateAsync(player.position + player.forward * ahead, Quaternion.identity);
        // One engine step runs before Result is read, giving the asynchronous instantiation a step
        // in which to finish.
        Engine.Step();
        return handle.Result.GetComponent<CharacterHealth>();
    }

    [Fact]
    public void SpawnPointSpawnsAtOnceThenEveryTenSecondsUpToItsCap()
    {
        Level.Load();
        Level.Play("wait 3");
        Assert.Contains(Level.All<ParticleSystem>(), p => p.name == "SpawnEffect");
        // The spawn point produces its first enemy immediately on start, before any interval
        // passes.
        Assert.Single(Level.All<EnemyController>());
        Level.Play("wait 600");
        Assert.Equal(2, Level.All<EnemyController>().Length);
        Level.Play("wait 700");
        // Another 700 ticks add no third enemy, which shows the cap is two.
        Assert.Equal(2, Level.All<EnemyController>().Length);

        Level.All<EnemyController>()[0].GetComponent<CharacterHealth>().TakeDamage(100);
        Level.Play("wait 550");
        // Killing one enemy with 100 damage does not cause an instant respawn. After 550 more
        // ticks one enemy still remains, and the next 60 ticks restore the count to two.
        Assert.Single(Level.All<EnemyController>());
        Level.Play("wait 60");
        Assert.Equal(2, Level.All<EnemyController>().Length);
    }

    [Fact]
    public void GruntChasesThePlayerAndSwingsAfterItsDelay()
    {
        Level.AfterCutscene();
        var grunt = Spawn("Enemy_Grunt", 5);
        Level.Play("wait 30");
        Assert.True(Vector3.Distance(grunt.transform.position, Level.Player.transform.position) < 4);
        Level.Play("wait 130");
        // 75 is the health the player has left after the grunt's swings within these 160 ticks.
        // The sword_hit sound confirms a swing landed.
        Assert.Equal(75, Level.Player.health.CurrentHealth);
        Assert.Contains("sword_hit", Level.Sounds);
    }

    [Fact]
    public void EliteFiresAProjectileThatExplodesAtThePlayer()
    {
        Level.AfterCutscene();
        Spawn("Enemy_Elite", 5);
        Level.Play("wait 60");
        Assert.Contains("projectile", Level.Sounds);
        Level.Play("wait 30");
        Assert.Equal(80, Level.Player.health.CurrentHealth);
        Assert.Contains("explosion", Level.Sounds);
        Assert.Contains(Level.All<ParticleSystem>(), p => p.name == "Explosion");
    }

    [Fact]
    public void EliteCastSpendsAChargeAndEachProjectileExplodesOnArrival()
    {
        Level.AfterCutscene();
        var combat = Spawn("Enemy_Elite", 15).GetComponent<CharacterCombat>();
        Level.Play("wait 30");
        // The elite starts with a charge of 3, and AbilityAttack spends exactly one.
        Assert.Equal(3, combat.CurrentAbilityCharge);
        combat.AbilityAttack();
        Assert.Equal(2, combat.CurrentAbilityCharge);

        Level.Play("wait 90");
        Level.Sounds.Clear();
        // Calls the ability directly twice, ten ticks apart. The assertions require one explosion
        // per projectile, and no object named Projectile may remain afterwards.
        combat.ability.Activate();
        Level.Play("wait 10");
        combat.ability.Activate();
        Level.Play("wait 90");
        Assert.Equal(2, Level.Sounds.Count(s => s == "explosion"));
        Assert.DoesNotContain(Level.All<Transform>(), t => t.name == "Projectile");
    }

    [Fact]
    public void EnemyOutOfRangeWandersToANewPointEveryThirtyTicks()
    {
        Level.AfterCutscene();
        var grunt = Spawn("Enemy_Grunt", 15).transform;
        Level.Play("wait 150");
        // The first 150 ticks let the grunt settle into wandering. The later check only requires
        // that it moved somewhere within the next 300 ticks.
        var start = grunt.position;
        Level.Play("wait 300");
        Assert.NotEqual(start, grunt.position);
    }

    [Fact]
    public void EnemiesStandStillOnceTheLevelHasEnded()
    {
        Level.AfterCutscene();
        var grunt = Spawn("Enemy_Grunt", 5);
        Game.LevelManager.EndLevel(false);
        // Ten ticks let the end of the level take effect before the reference position is
        // recorded. No movement is allowed over the following 60 ticks.
        Level.Play("wait 10");
        var start = grunt.transform.position;
        Level.Play("wait 60");
        Assert.Equal(start, grunt.transform.position);
    }

    [Fact]
    public void PickupsAreTakenOnlyWhenNeededAndComeBackTenSecondsLater()
    {
        Level.AfterCutscene();
        var player = Level.Player;
        var potion = Level.One<EntityPickable>();
        Assert.Equal(EntityPickable.PickableType.Health, potion.type);
        var spot = potion.transform.position;
        player.transform.position = spot;
        Level.Play("wait 5");
        // At full health the player stands on the potion without taking it, so it stays active.
        Assert.True(potion.gameObject.activeSelf);

        player.transform.position = Vector3.zero;
        player.health.TakeDamage(50);
        Level.Play("wait 5");
        player.transform.position = spot;
        Level.Play("wait 5");
        // The player has lost 50 health, and the potion brings health to 80. It is then
        // deactivated, with its sound and PickEffect particles recorded.
        Assert.Equal(80, player.health.CurrentHealth);
        Assert.False(potion.gameObject.activeSelf);
        Assert.Contains("pick_up", Level.Sounds);
        Assert.Contains(Level.All<ParticleSystem>(), p => p.name == "PickEffect");
        player.transform.position = Vector3.zero;

        Level.Play("wait 590");
        // While the potion is deactivated Level.All finds none. It reappears between 590 and 610
        // ticks after being taken.
        Assert.Empty(Level.All<EntityPickable>());
        Level.Play("wait 20");
        Assert.Single(Level.All<EntityPickable>());
    }
}
