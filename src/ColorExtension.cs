/*
 * Offers two shared colours and parses an eight-digit hex string into a Unity Color.
 */
using System;
using UnityEngine;

public static class ColorExtension
{
    public static readonly Color White = Color.white;
    public static readonly Color Red = Color.red;

    /// <summary>
    /// Turns "#RRGGBBAA" into a Color.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        // Each pair after the first character is read in base 16 and divided by 255, so
        // "#FF800080" gives r 1, g and a near 0.502, b 0.
        float r = Convert.ToByte(hex.Substring(1, 2), 16) / 255f;
        float g = Convert.ToByte(hex.Substring(3, 2), 16) / 255f;
        float b = Convert.ToByte(hex.Substring(5, 2), 16) / 255f;
        float a = Convert.ToByte(hex.Substring(7, 2), 16) / 255f;
        return new Color(r, g, b, a);
    }
}
