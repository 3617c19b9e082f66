/*
 * Shows the level's elapsed time each frame. LateUpdate reads it after LevelManager's Update has
 * added this frame's delta.
 */
using TMPro;
using UnityEngine;

public class TimerWidget : MonoBehaviour
{
    public TextMeshProUGUI text;
    private LevelManager _levelManagerCache;

    private void Awake() => _levelManagerCache = Game.LevelManager;

    private void LateUpdate() => text.text = CommonUtil.FormatRecord(_levelManagerCache.LevelDuration);
}
