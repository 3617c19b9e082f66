/*
 * Shows the victory screen: it pauses time, plays a sound and compares this run's duration with
 * the saved best. When the run is faster, or no record exists, it saves the new time and shows the
 * new-record tag.
 */
using System;
using TMPro;
using UnityEngine;

public class WinPanel : MonoBehaviour
{
    public GameObject root;
    public GameObject newRecordTag;
    public TextMeshProUGUI currentRecordText;

    /// <summary>
    /// The root is hidden at start so the first Show passes its guard.
    /// </summary>
    private void Awake() => root.SetActive(false);

    public void Show()
    {
        if (root.activeSelf)
        {
            return;
        }

        root.SetActive(true);
        Game.TimeManager.Pause();
        Game.SoundManager.PlaySfxAudio("win");
        SetupRecord();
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

    private void SetupRecord()
    {
        var record = Game.GetRecord();
        var currentRecord = Game.LevelManager.LevelDuration;
        // For example, a saved 95.2 and a run of 80.1 saves 80.1. A saved -1 means no record, so
        // any time gets saved.
        if (currentRecord < record || Math.Abs(record - (-1f)) < 0.01f)
        {
            newRecordTag.SetActive(true);
            Game.SetRecord(currentRecord);
        }
        else
        {
            newRecordTag.SetActive(false);
        }

        currentRecordText.text = "本次用时:" + CommonUtil.FormatRecord(currentRecord);
    }

    public void OnClickRestart()
    {
        Game.SoundManager.PlaySfxAudio("click");
        // Hide releases the pause before the scene changes.
        Hide();
        Game.LoadLevel(1);
    }

    public void OnClickHome()
    {
        Game.SoundManager.PlaySfxAudio("click");
        Hide();
        Game.LoadHome();
    }
}
