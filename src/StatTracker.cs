/*
 * Saves and loads values in PlayerPrefs, using each trackedStat's name as the key. Overloads for
 * float, int and string do the saving. GetStat<T> picks the PlayerPrefs getter that matches T. The
 * component's Start and Update are empty.
 */
using System;
using UnityEngine;

public class StatTracker : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }

    public static void trackStat(trackedStat stat, float value)
    {
        PlayerPrefs.SetFloat(stat.ToString(), value);
    }

    public static void trackStat(trackedStat stat, int value)
    {
        PlayerPrefs.SetInt(stat.ToString(), value);
    }

    public static void trackStat(trackedStat stat, string value)
    {
        PlayerPrefs.SetString(stat.ToString(), value);
    }

    /// <summary>
    /// Boxed default(T) is a float or int only for those types; string is tested by typeof because
    /// default(string) is null. defaultVal must be boxed as exactly that type. For example,
    /// GetStat&lt;float&gt;(stat, 1) throws on the (float) cast, because a boxed int cannot be
    /// unboxed to float. Any other T returns defaultVal without reading PlayerPrefs.
    /// </summary>
    public static T GetStat<T>(trackedStat stat, object defaultVal)
    {
        object defaultOfType = default(T);
        if (defaultOfType is float)
        {
            return (T)Convert.ChangeType(PlayerPrefs.GetFloat(stat.ToString(), (float)defaultVal), typeof(T));
        }
        if (defaultOfType is int)
        {
            return (T)Convert.ChangeType(PlayerPrefs.GetInt(stat.ToString(), (int)defaultVal), typeof(T));
        }
        if (typeof(T) == typeof(string))
        {
            return (T)Convert.ChangeType(PlayerPrefs.GetString(stat.ToString(), (string)defaultVal), typeof(T));
        }
        return (T)defaultVal;
    }
}

/// <summary>
/// The saved values; each name is also its PlayerPrefs key.
/// </summary>
public enum trackedStat
{
    currentLevel,
    windowsCompletedThisLevel,
    windowsToNextLevel,
    currentWindowIncrement,
    totalWindowsCompleted,
    money,
    moneyPerWindow,
    spongeSizeCost,
    spongeSizeCostIncrease,
    squeegeeSizeCost,
    squeegeeSizeCostIncrease,
    squeegeeSpeedCost,
    squeegeeSpeedCostIncrease,
    spongeSize,
    squeegeeSize,
    squeegeeSpeed
}
