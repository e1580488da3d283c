using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The key/value pairs the level editor puts on an object (e.g. "balanceid", "spawnlimit"):
/// Keys[i] goes with Values[i]. Keys are matched ignoring case.
/// </summary>
public class DynamicFields : MonoBehaviour
{
    public List<string> Keys = new List<string>();
    public List<string> Values = new List<string>();

    public bool HasField(string key)
    {
        return IndexOf(key) >= 0;
    }

    // Null for a missing key.
    public string GetValue(string key)
    {
        int i = IndexOf(key);
        return i >= 0 && i < Values.Count ? Values[i] : null;
    }

    private int IndexOf(string key)
    {
        return Keys.FindIndex(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
    }
}
