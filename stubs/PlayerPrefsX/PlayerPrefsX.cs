// Stand-in for the PlayerPrefsX helper: string arrays (as JSON text) and longs (as decimal text) kept in PlayerPrefs.
using System.Globalization;
using System.Text.Json;
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetStringArray(string key, string[] value)
    {
        PlayerPrefs.SetString(key, JsonSerializer.Serialize(value ?? new string[0]));
    }

    /// <summary>The stored array; empty when the key is absent.</summary>
    public static string[] GetStringArray(string key)
    {
        return PlayerPrefs.HasKey(key) ? JsonSerializer.Deserialize<string[]>(PlayerPrefs.GetString(key)) : new string[0];
    }

    public static void SetLong(string key, long value)
    {
        PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>The stored long; 0 when the key is absent.</summary>
    public static long GetLong(string key)
    {
        return PlayerPrefs.HasKey(key) ? long.Parse(PlayerPrefs.GetString(key), CultureInfo.InvariantCulture) : 0;
    }
}
