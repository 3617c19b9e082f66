/*
 * Holds the scene's UI panels for other scripts to use. It toggles the pause panel when the pause
 * input is pressed, but ignores the input while a cutscene is playing.
 */
using Cutscene;
using Interface;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public EntityHealthPanel entityHealthPanel;
    public BattleHudPanel battleHudPanel;
    public PausePanel pausePanel;
    public LosePanel losePanel;
    public WinPanel windPanel;

    private CutsceneManager _cutsceneManagerCache;

    private void Awake() => _cutsceneManagerCache = Game.CutsceneManager;

    private void Update()
    {
        if (_cutsceneManagerCache.IsPlayingCutscene)
        {
            return;
        }

        // Pressing pause again while the panel is open closes it and releases its pause count.
        if (Game.PlayerAction.Pause.WasPressed)
        {
            if (pausePanel.root.activeSelf)
            {
                pausePanel.Hide();
            }
            else
            {
                pausePanel.Show();
            }
        }
    }
}
