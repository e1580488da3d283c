using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Helpers for visibility, text conversion of the level editor's values, the data tables and
/// particle effects.
/// </summary>
public static class Utils
{
    private const float EFFECT_TIME = 1f;
    private static readonly char[] VECTOR_SEPARATORS = new char[] { ' ', ',', ';' };

    // Shows or hides the object's renderers and those of its active children; the object stays
    // active, so its scripts keep running.
    public static void SetVisible(GameObject obj, bool visible)
    {
        if (!obj)
            return;

        foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>())
            renderer.enabled = visible;
    }

    // SetVisible, with the colliders of the object and its children taking clicks only while shown.
    public static void SetShown(GameObject obj, bool shown)
    {
        SetVisible(obj, shown);
        foreach (Collider2D collider in obj.GetComponentsInChildren<Collider2D>())
            collider.enabled = shown;
    }

    // Whether the point lies inside the bounds on screen (depth is ignored).
    public static bool Covers(Bounds bounds, Vector3 point)
    {
        return Mathf.Abs(point.x - bounds.center.x) <= bounds.extents.x
            && Mathf.Abs(point.y - bounds.center.y) <= bounds.extents.y;
    }

    // Like SetVisible, but walks the whole hierarchy, inactive children included.
    public static void SetVisibleRecursively(GameObject obj, bool visible)
    {
        if (!obj)
            return;

        if (obj.renderer)
            obj.renderer.enabled = visible;

        foreach (Transform child in obj.transform)
            SetVisibleRecursively(child.gameObject, visible);
    }

    // Empty or bad text gives the default.
    public static int ToInt(string text, int defaultValue = 0)
    {
        int value;
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            return value;
        return defaultValue;
    }

    public static float ToFloat(string text)
    {
        float value;
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            return value;
        return 0f;
    }

    // "true" (any case) or a non-zero number.
    public static bool ToBool(string text)
    {
        if (string.IsNullOrEmpty(text))
            return false;
        text = text.Trim();
        return string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || ToInt(text) != 0;
    }

    // "a b" gives (a, b); a missing part is 0.
    public static Vector2 ToVector2(string text)
    {
        float[] parts = ToFloats(text, 2);
        return new Vector2(parts[0], parts[1]);
    }

    // "a b c" gives (a, b, c); "a b" gives (a, b, 0).
    public static Vector3 ToVector3(string text)
    {
        float[] parts = ToFloats(text, 3);
        return new Vector3(parts[0], parts[1], parts[2]);
    }

    private static float[] ToFloats(string text, int count)
    {
        float[] result = new float[count];
        if (string.IsNullOrEmpty(text))
            return result;

        string[] parts = text.Split(VECTOR_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < count && i < parts.Length; i++)
            result[i] = ToFloat(parts[i]);
        return result;
    }

    /// <summary>
    /// Reads Resources/&lt;source&gt;.txt beside the build output as [sheet][row][cell]: one sheet
    /// per file, one row per line, cells split by tabs. A missing file gives one empty sheet.
    /// </summary>
    public static List<List<List<string>>> ReadSpreadsheet(string source)
    {
        List<List<List<string>>> sheets = new List<List<List<string>>>();
        List<List<string>> sheet = new List<List<string>>();
        sheets.Add(sheet);

        string path = Path.Combine(AppContext.BaseDirectory, "Resources", source + ".txt");
        if (!File.Exists(path))
        {
            Debug.LogError("Utils::ReadSpreadsheet ERROR: '" + path + "' not found!");
            return sheets;
        }

        string[] lines = File.ReadAllText(path).Replace("\r", string.Empty).Split('\n');
        int count = lines.Length;
        // The line break that ends the file makes no row.
        if (count > 0 && lines[count - 1].Length == 0)
            count--;

        for (int i = 0; i < count; i++)
            sheet.Add(new List<string>(lines[i].Split('\t')));

        return sheets;
    }

    // Plays the effect; a one-shot effect is stopped and removed once it has run.
    public static IEnumerator PlayEffect(ParticleSystem effect, bool loop)
    {
        effect.loop = loop;
        effect.Play();
        if (loop)
            yield break;

        yield return new WaitForSeconds(EFFECT_TIME);
        if (effect)
        {
            effect.Stop();
            UnityEngine.Object.Destroy(effect.gameObject);
        }
    }
}
