/*
 * Checks CoroutineHelper's delays, repeating schedules, coroutine runs and stops against the
 * shared stepped Engine clock, and checks EventBus routing by event type. The bus tests also check
 * that subscriptions changed inside a handler only take effect after the outermost Publish
 * returns. Coroutine tests call Engine.Reset first because the engine's state is static, which is
 * also why parallel test runs are disabled.
 */
using System.Collections.Generic;
using Common;
using Common.Coroutine;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CommonTests
{
    [Fact]
    public void CoroutineHelperRunsDelaysSchedulesAndStops()
    {
        Engine.Reset();
        var helper = new GameObject("helper").AddComponent<CoroutineHelper>();
        var calls = new List<string>();
        helper.PerformWithDelay(() => calls.Add("delay"), 0.3f);
        var tick = helper.Schedule(() => calls.Add("tick"), 0.25f);
        var run = helper.Run(Steps(calls));
        // Schedule fires its action once right away, and Run executes Steps up to its first yield,
        // so both entries exist before any step. PerformWithDelay waits the full 0.3 seconds.
        Assert.Equal(new[] { "tick", "run" }, calls);

        // Twenty steps cover the 0.25 second mark, where tick and run fire again, and then the 0.3
        // second delay, but not a second 0.25 interval. This gives the order tick, run, tick, run,
        // delay.
        for (var i = 0; i < 20; i++) Engine.Step();
        Assert.Equal(new[] { "tick", "run", "tick", "run", "delay" }, calls);

        helper.Stop(tick);
        helper.Stop(run);
        for (var i = 0; i < 60; i++) Engine.Step();
        // The delay has already fired once and both repeating jobs are stopped, so sixty more
        // steps add nothing and the count stays at 5.
        Assert.Equal(5, calls.Count);
    }

    [Fact]
    public void ScheduleRejectsTicksUnderATenthOfASecond()
    {
        Engine.Reset();
        var errors = 0;
        // Counts only Exception-type log entries, so other messages cannot change the result.
        void OnLog(string message, string trace, LogType type) => errors += type == LogType.Exception ? 1 : 0;
        Application.logMessageReceived += OnLog;
        var calls = 0;
        // 0.05 seconds is below the tenth-of-a-second minimum. The test expects exactly one logged
        // exception and no call of the action at all, not even the immediate one.
        new GameObject("helper").AddComponent<CoroutineHelper>().Schedule(() => calls++, 0.05f);
        for (var i = 0; i < 10; i++) Engine.Step();
        Application.logMessageReceived -= OnLog;
        Assert.Equal(1, errors);
        Assert.Equal(0, calls);
    }

    /// <summary>
    /// An endless routine that only ends through helper.Stop.
    /// </summary>
    private static IEnumerator<object> Steps(List<string> calls)
    {
        while (true)
        {
            calls.Add("run");
            yield return new WaitForSeconds(0.25f);
        }
    }

    [Fact]
    public void EventBusHandsArgumentsToListenersOfTheType()
    {
        var bus = new EventBus();
        object[] received = null;
        var others = 0;
        bus.Subscribe(GameEventType.HEALTH_ADDED, args => received = args);
        bus.Subscribe(GameEventType.HEALTH_REMOVED, _ => others++);
        bus.Publish(GameEventType.HEALTH_ADDED, "player", 3);
        // Listeners receive Publish's extra arguments as one object array, in their original
        // order.
        Assert.Equal(new object[] { "player", 3 }, received);
        Assert.Equal(0, others);
    }

    [Fact]
    public void EventBusAppliesChangesMadeDuringAPublishAfterIt()
    {
        var bus = new EventBus();
        var calls = new List<string>();
        void Late(object[] args) => calls.Add("late");
        void Once(object[] args)
        {
            calls.Add("once");
            // Both changes are made during the publish, so Late must not run in it. The second
            // publish then shows that Once has been removed and Late added.
            bus.UnSubscribe(GameEventType.PLAYER_ADDED, Once);
            bus.Subscribe(GameEventType.PLAYER_ADDED, Late);
        }

        bus.Subscribe(GameEventType.PLAYER_ADDED, Once);
        bus.Publish(GameEventType.PLAYER_ADDED);
        Assert.Equal(new[] { "once" }, calls);
        bus.Publish(GameEventType.PLAYER_ADDED);
        Assert.Equal(new[] { "once", "late" }, calls);

        calls.Clear();
        var nested = false;
        void Again(object[] args)
        {
            calls.Add("again");
            if (nested) return;
            nested = true;
            bus.Subscribe(GameEventType.HEALTH_ADDED, Late);
            // This nested publish sees only Again, because Late's subscription is still pending
            // until the outer publish ends. That gives two "again" entries and no "late". The next
            // publish then runs Again, which returns early, and Late.
            bus.Publish(GameEventType.HEALTH_ADDED);
        }

        bus.Subscribe(GameEventType.HEALTH_ADDED, Again);
        bus.Publish(GameEventType.HEALTH_ADDED);
        Assert.Equal(new[] { "again", "again" }, calls);
        bus.Publish(GameEventType.HEALTH_ADDED);
        Assert.Equal(new[] { "again", "again", "again", "late" }, calls);
    }

    [Fact]
    public void EventBusIgnoresNone()
    {
        var bus = new EventBus();
        var calls = 0;
        // Publishing None reaches no listener, even one subscribed to None.
        bus.Subscribe(GameEventType.None, _ => calls++);
        bus.Publish(GameEventType.None);
        Assert.Equal(0, calls);
    }
}
