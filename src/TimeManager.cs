/*
 * Counts overlapping pause requests and stops game time while any remain. For example, two Pause
 * calls followed by one Resume keep timeScale at 0.
 */
using UnityEngine;

public class TimeManager
{
    private int _pauseCounter;

    public bool InPaused => _pauseCounter > 0;

    public void Pause()
    {
        _pauseCounter += 1;
        Refresh();
    }

    public void Resume()
    {
        _pauseCounter -= 1;
        Refresh();
    }

    private void Refresh() => Time.timeScale = _pauseCounter > 0 ? 0 : 1;
}
