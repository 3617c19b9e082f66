/*
 * Keeps one floating health bar per health component. An added event creates a bar under root,
 * keyed by the entity's GameObject. A removed event disposes and destroys that bar.
 */
using System.Collections.Generic;
using Interface;
using UI;
using UnityEngine;

public class EntityHealthPanel : MonoBehaviour
{
    public GameObject healthBarPrefab;
    public GameObject root;

    private readonly Dictionary<GameObject, HealthBarWidget> _healthBarWidgets = new();

    /// <summary>
    /// Subscribing in Awake catches entities that announce themselves from their own Start.
    /// </summary>
    public void Awake()
    {
        Game.EventBus.Subscribe(GameEventType.HEALTH_ADDED, OnHealthAdded);
        Game.EventBus.Subscribe(GameEventType.HEALTH_REMOVED, OnHealthRemoved);
    }

    private void OnDestroy()
    {
        Game.EventBus.UnSubscribe(GameEventType.HEALTH_ADDED, OnHealthAdded);
        Game.EventBus.UnSubscribe(GameEventType.HEALTH_REMOVED, OnHealthRemoved);
    }

    private void OnHealthAdded(object[] param)
    {
        var health = param[0] as IHealthHUD;
        var widget = Instantiate(healthBarPrefab, root.transform).GetComponent<HealthBarWidget>();
        widget.Setup(health.gameObject, health);
        // Dictionary.Add throws if the same GameObject is announced twice.
        _healthBarWidgets.Add(health.gameObject, widget);
    }

    private void OnHealthRemoved(object[] param)
    {
        var health = param[0] as IHealthHUD;
        if (_healthBarWidgets.TryGetValue(health.gameObject, out var widget))
        {
            // Only a bar that still exists is disposed and removed from the dictionary.
            if (widget != null)
            {
                widget.Dispose();
                Destroy(widget.gameObject);
                _healthBarWidgets.Remove(health.gameObject);
            }
        }
    }
}
