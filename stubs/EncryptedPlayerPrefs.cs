// Stand-in for the EncryptedPlayerPrefs script: ints kept in PlayerPrefs beside a check made from
// the keys, so that a missing or altered value reads as the default.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    public static string[] keys;

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.SetString(key + "_check", Check(key, value));
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        int value = PlayerPrefs.GetInt(key, defaultValue);
        return PlayerPrefs.GetString(key + "_check") == Check(key, value) ? value : defaultValue;
    }

    static string Check(string key, int value) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("|", keys ?? new string[0]) + key + value)));
}
