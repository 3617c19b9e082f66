/*
 * Watches keyboard input for typed cheat sequences and, when one is finished, passes its letters
 * to every active ICheatCodeReceiver.
 */
using System.Collections.Generic;
using System.Linq;
using Interface;
using UnityEngine;

public class CheatCode : MonoBehaviour
{
    private readonly List<CheatCodeData> _codes = new();

    private void Start()
    {
        // Underscores separate key names; the code passed to receivers has them removed, e.g.
        // supply.
        _codes.Add(new CheatCodeData("s_u_p_p_l_y"));
        _codes.Add(new CheatCodeData("s_u_p_e_r_m_a_n"));
    }

    private void Update()
    {
        // check code
        if (Input.anyKeyDown)
        {
            foreach (var codeData in _codes)
            {
                // Every code advances on its next expected key and restarts on any other key, so
                // codes sharing a prefix progress together.
                var isExpectedCode = Input.GetKeyDown(codeData.codeArray[codeData.index]);
                if (isExpectedCode)
                {
                    codeData.index++;
                }
                else
                {
                    codeData.index = 0;
                }
            }
        }

        // activate cheat code
        foreach (var codeData in _codes)
        {
            // A finished code resets and fires once.
            if (codeData.index != codeData.codeArray.Length) continue;

            codeData.index = 0;
            ActivateCheatCode(codeData.code);
        }
    }

    private void ActivateCheatCode(string code)
    {
        // Receivers are found by scanning active MonoBehaviours at activation time, not cached.
        var cheatCodeReceivers = FindObjectsOfType<MonoBehaviour>().OfType<ICheatCodeReceiver>();
        foreach (var cheatCodeReceiver in cheatCodeReceivers)
        {
            cheatCodeReceiver.HandleCheatCode(code);
        }
    }

    internal class CheatCodeData
    {
        public readonly string code;
        public readonly string[] codeArray;
        public int index;

        public CheatCodeData(string code)
        {
            index = 0;
            codeArray = code.Split('_');
            this.code = code.Replace("_", string.Empty);
        }
    }
}
