/*
 * Title screen that shows the saved best time, or a placeholder when none is stored. Any key press
 * starts level 1.
 */
using System;
using TMPro;
using UnityEngine;

public class StartPanel : MonoBehaviour
{
    public TextMeshProUGUI recordText;

    private void Start()
    {
        var record = Game.GetRecord();
        // GetRecord returns -1 when nothing is saved; that value is tested within 0.01.
        recordText.text = $"最速纪录: {(Math.Abs(record - (-1f)) < 0.01f ? "无" : CommonUtil.FormatRecord(record))}";
    }


    public void Update()
    {
        if (!Input.anyKeyDown)
        {
            return;
        }

        Game.LoadLevel(1);
    }
}
