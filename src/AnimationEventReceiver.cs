/*
 * Relays animation frame event strings to any OnFrameEvent subscribers.
 */
using System;
using UnityEngine;

public class AnimationEventReceiver : MonoBehaviour
{
    public event Action<string> OnFrameEvent;

    public void SendEvent(string message)
    {
        OnFrameEvent?.Invoke(message);
    }
}
