/*
 * Replaces each dictionary key in the string with its value, one key after another, so earlier
 * replacements can feed later ones.
 */
using UnityEngine;
using System.Collections.Generic;

public static class StringExtensions
{
    public static string ReplaceVarsWithDict(this string str, Dictionary<string, string> data)
    {
        foreach (string key in data.Keys)
        {
            str = str.Replace(key, data[key]);
        }

        return str;
    }
}
