using System;
using InControl;
using UnityEngine;

public static class CommonUtil
{
    public static bool Approximately(this Quaternion quatA, Quaternion value, float acceptableRange)
    {
        // |dot| treats q and -q as the same rotation; a tolerance of 0.1 accepts about 37 degrees.
        return 1 - Mathf.Abs(Quaternion.Dot(quatA, value)) < acceptableRange;
    }

    public static bool ContainsLayer(this LayerMask mask, int layer)
    {
        // Only layers 0 to 31 are meaningful; layer 31's bit is the sign bit.
        return ((1 << layer) & mask) != 0;
    }
    
    public static string FormatRecord(float record)
    {
        return TimeSpan.FromSeconds(record).ToString(@"hh\:mm\:ss\:fff"); // e.g: 00:00:31:382
    }
}
