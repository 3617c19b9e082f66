/*
 * Toggles a pause overlay. Show adds one TimeManager pause and Hide releases it, and both are
 * guarded by the root's active state so a repeated call changes nothing.
 */
using UnityEngine;

public class PausePanel : MonoBehaviour
{
    public GameObject root;

    public void Show()
    {
        if (root.activeSelf)
        {
            return;
        }

        root.SetActive(true);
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

    public void OnClickResume()
    {
        Game.SoundManager.PlaySfxAudio("click");
        Hide();
    }


    public void OnClickHome()
    {
        // Time resumes before leaving, so the home scene does not start frozen.
        Hide();
        Game.LoadHome();
    }
}
