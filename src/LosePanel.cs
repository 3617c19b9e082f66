/*
 * Shows the defeat screen, pausing time through TimeManager and playing a sound. Its buttons
 * resume time before loading either level 1 or the home scene.
 */
using UnityEngine;

public class LosePanel : MonoBehaviour
{
    public GameObject root;

    public void Show()
    {
        // The guard stops a repeated Show from adding a second pause count.
        if (root.activeSelf)
        {
            return;
        }

        root.SetActive(true);
        Game.SoundManager.PlaySfxAudio("lose");
        Game.TimeManager.Pause();
    }

    public void Hide()
    {
        if (!root.activeSelf)
        {
            return;
        }

        root.SetActive(false);
        Game.TimeManager.Resume();
    }

    public void OnClickRestart()
    {
        // Hide runs first because timeScale is global and would otherwise stay at 0 in the new
        // scene.
        Hide();
        Game.LoadLevel(1);
    }

    public void OnClickHome()
    {
        Hide();
        Game.LoadHome();
    }
}
