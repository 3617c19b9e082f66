/*
 * Builds the two scenes and the addressable assets they load, entirely in code with placeholder
 * objects. Register must run before any scene is loaded. It registers sound clips and prefabs
 * under the addresses that BuildLevel's AssetReference fields name, and hands BuildStart and
 * BuildLevel to SceneManager as "Start" and "Level_1". BuildLevel assembles the level from small
 * helpers that each create and wire one GameObject. The layer constants tie the pieces together:
 * each character's layer decides whose attacks, and the barrel's explosion, can reach it.
 */
using System;
using Character.Ability;
using Cinemachine;
using Common.Coroutine;
using Entity;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AI;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Weapon;

/// <summary>
/// What the engine's scene files and addressable groups would hold: the scenes "Start" and
/// "Level_1" built from the project's classes, with placeholder art, sounds and clips.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layers serve both as GameObject.layer and as bit masks. The player's attack mask (1 &lt;&lt;
    /// 9) | (1 &lt;&lt; 10) is 512 + 1024 = 1536, so it hits enemies and props. Enemies use 1
    /// &lt;&lt; 8 = 256 and hit only the player.
    /// </summary>
    public const int PlayerLayer = 8;
    public const int EnemyLayer = 9;
    public const int PropLayer = 10;

    /// <summary>
    /// Each name becomes the address "sfx/NAME.wav", holding a clip of that name.
    /// </summary>
    private static readonly string[] Sounds = { "click", "collect_goal", "dash", "death", "explosion", "lose", "pick_up", "projectile", "sword_hit", "win" };

    public static void Register()
    {
        foreach (var sound in Sounds) Addressables.Register($"sfx/{sound}.wav", new AudioClip { name = sound });

        // The drop prefabs are made first because the enemy prefabs below take them as their death
        // drop.
        var potion = Engine.Asset(() => Pickable("HealthPotion", EntityPickable.PickableType.Health, 30));
        var charger = Engine.Asset(() => Pickable("SkillCharger", EntityPickable.PickableType.AbilityCharge, 1));
        var projectile = Engine.Asset(() => new GameObject("Projectile"));
        // The Grunt uses a DummyAbility, stops 1.5 units from its target, searches 6 units and
        // drops a potion. The Elite stops at 6 and searches 10, which fits its projectile ability.
        var grunt = Engine.Asset(() => Enemy("Grunt", EnemyController.EnemyAttackType.Normal, ScriptableObject.CreateInstance<DummyAbility>(), 1.5f, 6, potion));
        var projectileAbility = ScriptableObject.CreateInstance<ProjectileAbility>();
        // The same projectile prefab is registered below as "Projectile" with the "pool" label, so
        // a label lookup finds this very object.
        projectileAbility.projectilePrefab = projectile;
        projectileAbility.explosionPrefab = Engine.Asset(() => Particle("Explosion", 0.5f));
        projectileAbility.blastRange = 2;
        projectileAbility.blastDamage = 20;
        projectileAbility.blastKnockback = 3;
        var elite = Engine.Asset(() => Enemy("Elite", EnemyController.EnemyAttackType.Ability, projectileAbility, 6, 10, charger));

        // These addresses must match the strings given to AssetReference in BuildLevel; a mismatch
        // makes the load log an InvalidKeyException and fail.
        Addressables.Register("HealthPotion", potion);
        Addressables.Register("SkillCharger", charger);
        Addressables.Register("Enemy_Grunt", grunt);
        Addressables.Register("Enemy_Elite", elite);
        Addressables.Register("SpawnEffect", Engine.Asset(() => Particle("SpawnEffect", 0.5f)));
        Addressables.Register("Projectile", projectile, "pool");

        // Program loads "Start" by this name, so the two must stay equal.
        SceneManager.AddScene("Start", BuildStart);
        SceneManager.AddScene("Level_1", BuildLevel);
    }

    private static void BuildStart()
    {
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<StartPanel>().recordText = Text(canvas.transform, "Record", "");
    }

    private static void BuildLevel()
    {
        var root = new GameObject("Game");
        root.AddComponent<Game>();
        root.AddComponent<LevelManager>();
        root.AddComponent<AudioManager>();
        root.AddComponent<AudioSource>();
        root.AddComponent<CoroutineHelper>();
        root.AddComponent<CheatCode>();

        var camera = Child(null, "Main Camera", new Vector3(0, 20, 0));
        // MainCamera is the tag Unity's Camera.main looks up; the camera sits 20 units above the
        // origin.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        BuildUI();

        // The Start cutscene lasts 3 and Win and Lose 2 each, given as doubles for
        // PlayableDirector.duration.
        foreach (var (name, duration) in new[] { ("Start", 3.0), ("Win", 2.0), ("Lose", 2.0) })
        {
            var cutscene = new GameObject("Cutscene " + name);
            cutscene.AddComponent<CutsceneController>().cutsceneName = name;
            // This relies on a PlayableDirector being on the object once CutsceneController is
            // added, since nothing here adds one.
            cutscene.GetComponent<PlayableDirector>().duration = duration;
        }

        BuildPlayer();

        // One goal item prefab is shared by all four spawners, each on an axis 4 units from the
        // origin.
        var goalItem = Engine.Asset(() =>
        {
            var item = new GameObject("GoalItem");
            item.AddComponent<GoalItem>().onPickEffect = Particle("PickEffect", 0.5f);
            Trigger(item, 0.5f);
            return item;
        });
        foreach (var position in new[] { new Vector3(4, 0, 0), new Vector3(-4, 0, 0), new Vector3(0, 0, 4), new Vector3(0, 0, -4) })
        {
            var spawner = Child(null, "GoalSpawner", position);
            spawner.tag = "GoalSpawner";
            var point = spawner.AddComponent<GoalSpawnPoint>();
            point.goalItem = goalItem;
            point.spawnPoint = Child(spawner.transform, "SpawnPoint", Vector3.zero);
            point.model = Child(spawner.transform, "Model", Vector3.zero);
        }

        var receiver = Child(null, "GoalReceiver", new Vector3(0, 0, 8));
        var goalReceiver = receiver.AddComponent<GoalReceiver>();
        Trigger(receiver, 1);
        // The list is created before slots are added. The receiver gets three slots at x = -1, 0
        // and 1, one unit up.
        goalReceiver.goalFollow = new System.Collections.Generic.List<Transform>();
        for (var i = 0; i < 3; i++) goalReceiver.goalFollow.Add(Child(receiver.transform, "Slot" + i, new Vector3(i - 1, 1, 0)).transform);

        var enemySpawn = Child(null, "EnemySpawnPoint", new Vector3(0, 0, -16));
        var enemies = enemySpawn.AddComponent<EnemySpawnPoint>();
        // Up to 2 enemies, spawned within a radius of 3 around a point at z = -16.
        enemies.maxEnemyCount = 2;
        enemies.spawnRadius = 3;
        enemies.enemyGrunt = new AssetReference("Enemy_Grunt");
        enemies.enemyElite = new AssetReference("Enemy_Elite");
        enemies.spawnEffect = new AssetReference("SpawnEffect");
        enemies.model = Child(enemySpawn.transform, "Model", Vector3.zero).transform;

        var pickableSpawn = Child(null, "PickableSpawnPoint", new Vector3(-4, 0, 4));
        var pickables = pickableSpawn.AddComponent<PickableSpawnPoint>();
        pickables.healthPortion = new AssetReference("HealthPotion");
        pickables.skillCharge = new AssetReference("SkillCharger");
        pickables.model = Child(pickableSpawn.transform, "Model", Vector3.zero).transform;

        var barrel = Child(null, "Barrel", new Vector3(4, 0, -4));
        // The barrel is on the prop layer, which is in the player's attack mask, so player hits
        // can damage it.
        barrel.layer = PropLayer;
        var barrelHealth = barrel.AddComponent<EntityHealth>();
        barrelHealth.health = 30;
        barrelHealth.healthBarY = 1.5f;
        var barrelMovement = barrel.AddComponent<EntityMovement>();
        barrelMovement.allowKnockback = true;
        barrelMovement.controller = barrel.AddComponent<CharacterController>();
        var explosion = barrel.AddComponent<EntityExplosion>();
        // On death the barrel explodes, hitting players and enemies (mask 256 | 512 = 768) within
        // 3 units for 30 damage and a knockback of 3.
        explosion.explodeTrigger = EntityExplosion.ExplodeTriggerType.Death;
        explosion.targetLayer = (1 << PlayerLayer) | (1 << EnemyLayer);
        explosion.explosionDamage = 30;
        explosion.explosionRange = 3;
        explosion.knockbackDistance = 3;
        explosion.health = barrelHealth;
        explosion.explosionEffect = Engine.Asset(() => Particle("BarrelExplosion", 0.5f));
    }

    private static void BuildUI()
    {
        // The UI root is tagged "UI", and every panel field of UIManager is filled in below.
        var ui = new GameObject("UI") { tag = "UI" };
        var manager = ui.AddComponent<UIManager>();

        manager.entityHealthPanel = ui.AddComponent<EntityHealthPanel>();
        manager.entityHealthPanel.root = Child(ui.transform, "HealthBars", Vector3.zero);
        // Entity bars are overhead ones, auto-hidden and following their source. The HUD's player
        // bar below is not, which is how Program tells them apart.
        manager.entityHealthPanel.healthBarPrefab = Engine.Asset(() => HealthBar("HealthBar", true));

        var hud = Child(ui.transform, "HUD", Vector3.zero);
        manager.battleHudPanel = hud.AddComponent<BattleHudPanel>();
        manager.battleHudPanel.goalWidget = Child(hud.transform, "Timer", Vector3.zero).AddComponent<TimerWidget>();
        // The timer text sits on the same object as the TimerWidget, and Program prints it as the
        // HUD timer.
        manager.battleHudPanel.goalWidget.text = manager.battleHudPanel.goalWidget.gameObject.AddComponent<TextMeshProUGUI>();
        // Three icons per widget. Program counts one as lit when its color equals hasChargeColor,
        // red for skill and cyan for dash.
        var skill = Child(hud.transform, "SkillCharge", Vector3.zero).AddComponent<SkillChargeWidget>();
        (skill.charge1, skill.charge2, skill.charge3) = (Icon(skill.transform), Icon(skill.transform), Icon(skill.transform));
        (skill.hasChargeColor, skill.noChargeColor) = (Color.red, Color.grey);
        manager.battleHudPanel.skillWidget = skill;
        var dash = Child(hud.transform, "DashCharge", Vector3.zero).AddComponent<DashChargeWidget>();
        (dash.charge1, dash.charge2, dash.charge3) = (Icon(dash.transform), Icon(dash.transform), Icon(dash.transform));
        (dash.hasChargeColor, dash.noChargeColor) = (Color.cyan, Color.grey);
        manager.battleHudPanel.dashWidget = dash;
        var playerBar = HealthBar("PlayerHealth", false);
        // The player bar is built as a standalone object and then moved under the HUD.
        playerBar.transform.SetParent(hud.transform);
        manager.battleHudPanel.healthWidget = playerBar.GetComponent<HealthBarWidget>();

        manager.pausePanel = Child(ui.transform, "PausePanel", Vector3.zero).AddComponent<PausePanel>();
        // Each panel's root starts inactive, so Program sees no panel open until game code shows
        // one.
        manager.pausePanel.root = Panel(manager.pausePanel.transform, "pause");
        manager.losePanel = Child(ui.transform, "LosePanel", Vector3.zero).AddComponent<LosePanel>();
        manager.losePanel.root = Panel(manager.losePanel.transform, "lose");
        manager.windPanel = Child(ui.transform, "WinPanel", Vector3.zero).AddComponent<WinPanel>();
        manager.windPanel.root = Panel(manager.windPanel.transform, "win");
        // The time text and the new-record tag are children of the win root, so they show and hide
        // with it.
        manager.windPanel.currentRecordText = Text(manager.windPanel.root.transform, "Time", "");
        manager.windPanel.newRecordTag = Text(manager.windPanel.root.transform, "NewRecord", "新纪录!").gameObject;
    }

    private static void BuildPlayer()
    {
        // The player is on layer 8, attacks enemies and props, moves at speed 5 and has 100
        // health.
        var player = Character("Player", "Player", PlayerLayer, (1 << EnemyLayer) | (1 << PropLayer), 5, 100);
        var combat = player.GetComponent<CharacterCombat>();
        var fireBlast = ScriptableObject.CreateInstance<FireBlastAbility>();
        fireBlast.fireEffect = Engine.Asset(() => Particle("FireBlast", 0.5f));
        fireBlast.blastRange = 4;
        fireBlast.blastDamage = 30;
        fireBlast.blastKnockback = 4;
        fireBlast.recoverDuration = 1;
        combat.ability = fireBlast;
        var health = player.GetComponent<CharacterHealth>();
        health.destroyMode = CharacterHealth.DestroyMode.Hide;
        var movement = player.GetComponent<CharacterMovement>();
        movement.walkAudio = player.AddComponent<AudioSource>();
        movement.walkAudio.clip = new AudioClip { name = "footstep" };
        player.AddComponent<CharacterGoal>().goalFollowPoint = Child(player.transform, "GoalFollow", new Vector3(0, 2.5f, 0));
        // PlayerController is added last and handed the components created above.
        var controller = player.AddComponent<PlayerController>();
        (controller.movement, controller.health, controller.combat) = (movement, health, combat);
    }

    private static GameObject Enemy(string name, EnemyController.EnemyAttackType type, BaseAbility ability, float reach, float search, GameObject drop)
    {
        // Enemies attack only the player layer, move at 2.5 and have 40 health.
        var enemy = Character(name, "Enemy", EnemyLayer, 1 << PlayerLayer, 2.5f, 40);
        enemy.GetComponent<CharacterCombat>().ability = ability;
        enemy.GetComponent<CharacterCombat>().heavyAttackDamage = 25;
        var health = enemy.GetComponent<CharacterHealth>();
        health.onDeathDrop = drop;
        health.onDeathDropChance = 0.5f;
        // reach becomes the NavMeshAgent's stopping distance, so a larger reach keeps the enemy
        // further from its target.
        enemy.AddComponent<NavMeshAgent>().stoppingDistance = reach;
        var controller = enemy.AddComponent<EnemyController>();
        controller.attackType = type;
        controller.searchTargetRange = search;
        controller.wanderRadius = 3;
        controller.wanderTimer = 30;
        return enemy;
    }

    /// <summary>
    /// A character with the Character* components, its weapon on the hold point and an animator
    /// whose attack clips send the weapon and ability events.
    /// </summary>
    private static GameObject Character(string name, string tag, int layer, int attackLayer, float speed, int health)
    {
        var go = new GameObject(name) { tag = tag, layer = layer };
        var controller = go.AddComponent<CharacterController>();
        var movement = go.AddComponent<CharacterMovement>();
        var combat = go.AddComponent<CharacterCombat>();
        var life = go.AddComponent<CharacterHealth>();
        var view = go.AddComponent<CharacterAnimation>();
        var animator = go.AddComponent<Animator>();
        // Heavy attacks switch the weapon on at 0.2 and off at 0.45 into the clip; abilities fire
        // their event at 0.3.
        animator.AddEvent("heavy_attack", 0.2f, "SendEvent", "WEAPON_ON");
        animator.AddEvent("heavy_attack", 0.45f, "SendEvent", "WEAPON_OFF");
        animator.AddEvent("ability_attack", 0.3f, "SendEvent", "ABILITY");
        (movement.moveSpeed, movement.dashDuration, movement.dashDistance, movement.knockbackRecover) = (speed, 0.2f, 3, 0.2f);
        (movement.characterController, movement.combat) = (controller, combat);
        (combat.heavyAttackCooldown, combat.heavyAttackRecoverDuration, combat.heavyAttackKnockBack, combat.attackLayer) = (0.5f, 0.8f, 3, attackLayer);
        (combat.movement, combat.receiver) = (movement, go.AddComponent<AnimationEventReceiver>());
        // The weapon hangs from the hold point 1 unit ahead, while the pack point sits 0.3 behind.
        combat.holdWeaponPoint = Child(go.transform, "HoldPoint", new Vector3(0, 0, 1)).transform;
        combat.packWeaponPoint = Child(go.transform, "PackPoint", new Vector3(0, 0, -0.3f)).transform;
        var weapon = Child(combat.holdWeaponPoint, "Weapon", Vector3.zero);
        combat.weapon = weapon.AddComponent<MeleeWeapon>();
        (combat.weapon.maxAttackTarget, combat.weapon.onHitParticle) = (3, Engine.Asset(() => Particle("HitSpark", 0.3f)));
        // The weapon's hit box is a trigger of radius 1, and one swing hits at most 3 targets.
        combat.weapon.hitBox = Trigger(weapon, 1);
        combat.weapon.impulse = weapon.AddComponent<CinemachineImpulseSource>();
        (life.health, life.healthBarY, life.onDeathParticle) = (health, 2, Engine.Asset(() => Particle("DeathEffect", 1)));
        (view.bodyPoint, view.movement, view.combat, view.health, view.animator) = (Child(go.transform, "Body", new Vector3(0, 1, 0)).transform, movement, combat, life, animator);
        return go;
    }

    private static GameObject Pickable(string name, EntityPickable.PickableType type, int amount)
    {
        var go = new GameObject(name);
        var pickable = go.AddComponent<EntityPickable>();
        (pickable.type, pickable.amount, pickable.onPickEffect) = (type, amount, Particle("PickEffect", 0.5f));
        // Pick effects play 1 unit above the pickup, which is a trigger of radius 0.5.
        pickable.effectPlayPoint = Child(go.transform, "EffectPoint", new Vector3(0, 1, 0));
        Trigger(go, 0.5f);
        return go;
    }

    private static GameObject Particle(string name, float duration)
    {
        var go = new GameObject(name);
        go.AddComponent<ParticleAutoDestroy>();
        // This relies on ParticleAutoDestroy bringing a ParticleSystem with it, as none is added
        // here.
        go.GetComponent<ParticleSystem>().duration = duration;
        return go;
    }

    private static GameObject HealthBar(string name, bool overhead)
    {
        var go = new GameObject(name);
        var bar = go.AddComponent<HealthBarWidget>();
        (bar.autoHide, bar.followSource) = (overhead, overhead);
        // Both fills sit under Root, whose activeSelf Program checks before listing an overhead
        // bar.
        bar.root = Child(go.transform, "Root", Vector3.zero);
        bar.delayFill = Child(bar.root.transform, "DelayFill", Vector3.zero).AddComponent<Image>();
        bar.fill = Child(bar.root.transform, "Fill", Vector3.zero).AddComponent<Image>();
        return go;
    }

    private static GameObject Panel(Transform parent, string title)
    {
        var root = Child(parent, "Root", Vector3.zero);
        Text(root.transform, "Title", title);
        // Panels start closed: the root is deactivated before it is returned.
        root.SetActive(false);
        return root;
    }

    private static TextMeshProUGUI Text(Transform parent, string name, string text)
    {
        var label = Child(parent, name, Vector3.zero).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    private static Image Icon(Transform parent) => Child(parent, "Icon", Vector3.zero).AddComponent<Image>();

    private static CapsuleCollider Trigger(GameObject go, float radius)
    {
        // Every trigger here is a capsule with only its radius set.
        var collider = go.AddComponent<CapsuleCollider>();
        (collider.isTrigger, collider.radius) = (true, radius);
        return collider;
    }

    private static GameObject Child(Transform parent, string name, Vector3 localPosition)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the scene root, where its local position is also its
        // world position.
        go.transform.SetParent(parent);
        go.transform.localPosition = localPosition;
        return go;
    }
}
