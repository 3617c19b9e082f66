/*
 * Binds the battle HUD to the player once the player appears. When a PLAYER_ADDED event arrives,
 * the health, dash and skill widgets are pointed at components on that player, and from then on
 * they read their values from those components.
 */
using System;
using Interface;
using UnityEngine;

public class BattleHudPanel : MonoBehaviour
{
    public TimerWidget goalWidget;
    public SkillChargeWidget skillWidget;
    public DashChargeWidget dashWidget;
    public UI.HealthBarWidget healthWidget;

    private PlayerController player;

    private void Awake()
    {
        Game.EventBus.Subscribe(GameEventType.PLAYER_ADDED, OnPlayerAdded);
    }

    private void OnDestroy()
    {
        Game.EventBus.UnSubscribe(GameEventType.PLAYER_ADDED, OnPlayerAdded);
    }

    /// <summary>
    /// The event's first argument is taken to be the player. Setup runs on every such event, so a
    /// later player rebinds all three widgets.
    /// </summary>
    private void OnPlayerAdded(object[] obj)
    {
        player = obj[0] as PlayerController;
        Setup();
    }

    private void Setup()
    {
        healthWidget.Setup(player.gameObject, player.GetComponent<IHealthHUD>());
        dashWidget.Setup(player.GetComponent<CharacterMovement>());
        skillWidget.Setup(player.GetComponent<CharacterCombat>());
    }

    public void OnClickPause()
    {
        Game.UIManager.pausePanel.Show();
    }
}
