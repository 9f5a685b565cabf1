/*
 * Static helpers used across the game: showing and hiding objects, formatting money, putting
 * messages into a Packet and reading them back under its type number, turning version strings into
 * numbers, clamped interpolation and removing tweens.
 */
using System;
using UnityEngine;

public class Utility
{
    public static string Clipboard { get; set; }

    public static void SetActive(Component component, bool state)
    {
        SetActive(component.gameObject, state);
    }

    public static void SetActive(GameObject obj, bool state)
    {
        obj.SetActive(state);
    }

    public static void SetActiveNGUI(GameObject obj, bool state)
    {
        NGUITools.SetActive(obj, state);
    }

    // "1.2b" style: a = thousands, b = millions, ...
    public static string ShortMoney(ulong money, bool isShort = true)
    {
        // Amounts under 1000, or any amount when isShort is false, get full digit grouping:
        // 1234567 gives 1,234,567 with the current culture's separator.
        if (!isShort || money < 1000)
        {
            return string.Format("{0:#,##0}", money);
        }
        int unit = 0;
        double value = money;
        // Divides by 1000 per step and counts the steps. 1234567 leaves value 1.234567 and unit 2,
        // which gives 1.2 and the letter b; the decimal is cut off, not rounded.
        while (value >= 1000)
        {
            value /= 1000;
            unit++;
        }
        return string.Format("{0}{1}", Math.Floor(value * 10) / 10, (char)('a' + unit - 1));
    }

    public static string BeautyMoney(long money, bool isShort = true)
    {
        return money < 0 ? "-" + ShortMoney((ulong)-money, isShort) : ShortMoney((ulong)money, isShort);
    }

    public static string BeautyMoneyTiny(long money)
    {
        return BeautyMoney(money, false);
    }

    public static void AppendValue<T>(som.Packet packet, T msg)
    {
        // The extension field number is the packet's type, so type must be set first, and the
        // reader must use that same type.
        ProtoBuf.Extensible.AppendValue(packet, (int)packet.type, msg);
    }

    public static T GetExtensible<T>(som.Packet packet)
    {
        return ProtoBuf.Extensible.GetValue<T>(packet, (int)packet.type);
    }

    // "1.2.3" -> 10203
    public static long GetVersionInt(string version)
    {
        long result = 0;
        string[] parts = version.Split('.');
        for (int i = 0; i < 3; i++)
        {
            // Only the first three parts count, two decimal digits each, and missing parts are 0.
            // So 1.2 gives 10200, and a non-numeric part makes long.Parse throw.
            result = result * 100 + (i < parts.Length ? long.Parse(parts[i]) : 0);
        }
        return result;
    }

    public static long myLerp(long from, long to, float t)
    {
        return from + (long)((to - from) * Mathf.Clamp01(t));
    }

    public static double myLerp(double from, double to, float t)
    {
        return from + (to - from) * Mathf.Clamp01(t);
    }

    public static void RemoveTweens(Component component)
    {
        foreach (UITweener tween in component.GetComponents<UITweener>())
        {
            UnityEngine.Object.Destroy(tween);
        }
    }
}
