// A small working replacement for the iTween tween library, written from its callers (not from its source).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Each tween is an iTween component on the GameObject it animates, advanced by the engine's Update.
/// Start values are captured when the tween starts (after its delay). A tween that starts ends the running
/// tweens of the same kind (move, scale, rotate, color) on its object, so they never fight.
/// Defaults: time 1 s, delay 0, easetype linear, looptype none, includechildren true.
/// A zero-time tween without delay applies its end value at once; its oncomplete is sent on the next Update.
/// Looping tweens never complete and send no oncomplete.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear, easeInOutQuad, easeInOutExpo, easeInOutBack
    }

    public enum LoopType { none, pingPong }

    private enum Mode { MoveTo, MoveBy, ScaleTo, RotateBy, FadeTo, ColorTo }

    private const float Epsilon = 1e-5f;

    private Mode m_Mode;
    private string m_Kind;
    private float m_Time, m_Delay, m_Elapsed, m_LastReal;
    private EaseType m_Ease;
    private LoopType m_Loop;
    private bool m_IgnoreTimeScale, m_IncludeChildren = true, m_Started, m_Finished, m_Done;
    private string m_OnComplete;
    private GameObject m_OnCompleteTarget;
    // Vectors: per axis, whether the caller gave a value (MoveTo/ScaleTo keep the others; By-tweens add 0).
    private readonly float[] m_Arg = new float[4];
    private readonly bool[] m_ArgSet = new bool[4];
    private Vector3 m_From, m_To;
    private Renderer[] m_Renderers = new Renderer[0];
    private Color[] m_FromColors = new Color[0];

    // ---- static API -------------------------------------------------------------------------------

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        if (args.Length % 2 != 0) throw new ArgumentException("iTween.Hash needs key/value pairs");
        for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Mode.MoveTo, args); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, Mode.MoveBy, args); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Mode.ScaleTo, args); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, Mode.RotateBy, args); }
    public static void FadeTo(GameObject target, Hashtable args) { Launch(target, Mode.FadeTo, args); }
    public static void ColorTo(GameObject target, Hashtable args) { Launch(target, Mode.ColorTo, args); }

    public static void FadeTo(GameObject target, float alpha, float time) { FadeTo(target, Hash("alpha", alpha, "time", time)); }

    /// <summary>Ends every tween of the object now; tweens added afterwards run normally.</summary>
    public static void Stop(GameObject target) { Stop(target, null); }

    /// <summary>Ends the object's tweens of one type: "move", "scale", "rotate" or "color" (FadeTo and
    /// ColorTo).</summary>
    public static void Stop(GameObject target, string type)
    {
        if (!target) return;
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            if (!tween.m_Done && (type == null || string.Equals(type, tween.m_Kind, StringComparison.OrdinalIgnoreCase)))
                tween.End();
        }
    }

    private static void Launch(GameObject target, Mode mode, Hashtable args)
    {
        if (!target) return;
        // The caller's table is only read here: callers keep and change theirs between tweens.
        Dictionary<string, object> a = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        if (args != null)
            foreach (DictionaryEntry e in args) a[e.Key.ToString()] = e.Value;
        iTween tween = target.AddComponent<iTween>();
        tween.Setup(mode, a);
    }

    // ---- one tween ----------------------------------------------------------------------------------

    private void Setup(Mode mode, Dictionary<string, object> a)
    {
        m_Mode = mode;
        m_Kind = mode == Mode.MoveTo || mode == Mode.MoveBy ? "move" : mode == Mode.ScaleTo ? "scale"
            : mode == Mode.RotateBy ? "rotate" : "color";
        object v;
        m_Time = a.TryGetValue("time", out v) && v != null ? Num(v) : 1f;
        m_Delay = a.TryGetValue("delay", out v) && v != null ? Num(v) : 0f;
        m_Ease = a.TryGetValue("easetype", out v) && v != null ? Parse<EaseType>(v) : EaseType.linear;
        m_Loop = a.TryGetValue("looptype", out v) && v != null ? Parse<LoopType>(v) : LoopType.none;
        m_IgnoreTimeScale = a.TryGetValue("ignoretimescale", out v) && v != null && Bool(v);
        if (a.TryGetValue("includechildren", out v) && v != null) m_IncludeChildren = Bool(v);
        m_OnComplete = a.TryGetValue("oncomplete", out v) && v != null ? v.ToString() : null;
        m_OnCompleteTarget = a.TryGetValue("oncompletetarget", out v) && v is GameObject go ? go : gameObject;

        if (mode == Mode.ColorTo && a.TryGetValue("color", out v) && v is Color col)
        {
            SetArg(0, col.r); SetArg(1, col.g); SetArg(2, col.b); SetArg(3, col.a);
        }
        else if ((mode == Mode.MoveTo || mode == Mode.ScaleTo)
            && a.TryGetValue(mode == Mode.MoveTo ? "position" : "scale", out v) && v is Vector3 v3)
        {
            SetArg(0, v3.x); SetArg(1, v3.y); SetArg(2, v3.z);
        }
        else if (mode == Mode.FadeTo && a.TryGetValue("alpha", out v) && v != null) SetArg(3, Num(v));
        else if (mode == Mode.MoveBy || mode == Mode.RotateBy)
            for (int i = 0; i < 3; i++)
                if (a.TryGetValue("xyz".Substring(i, 1), out v) && v != null) SetArg(i, Num(v));

        m_LastReal = Time.realtimeSinceStartup;
        if (m_Delay <= 0f)
        {
            Begin();
            if (m_Time <= 0f) { Apply(1f); m_Finished = true; }
        }
    }

    private void SetArg(int i, float value) { m_Arg[i] = value; m_ArgSet[i] = true; }

    /// <summary>Captures the start values and takes over from running tweens of the same kind.</summary>
    private void Begin()
    {
        m_Started = true;
        foreach (iTween other in gameObject.GetComponents<iTween>())
            if (other != this && other.m_Started && !other.m_Done && other.m_Kind == m_Kind) other.End();

        Transform tr = transform;
        switch (m_Mode)
        {
            case Mode.MoveTo: m_From = tr.position; m_To = Target(m_From); break;
            case Mode.ScaleTo: m_From = tr.localScale; m_To = Target(m_From); break;
            case Mode.MoveBy:
                m_From = tr.position;
                m_To = new Vector3(m_From.x + m_Arg[0], m_From.y + m_Arg[1], m_From.z + m_Arg[2]);
                break;
            case Mode.RotateBy: // amounts are full turns
                m_From = tr.eulerAngles;
                m_To = new Vector3(m_From.x + 360f * m_Arg[0], m_From.y + 360f * m_Arg[1], m_From.z + 360f * m_Arg[2]);
                break;
            default:
                List<Renderer> found = new List<Renderer>();
                if (m_IncludeChildren) found.AddRange(tr.GetComponentsInChildren<Renderer>());
                else if (gameObject.renderer != null) found.Add(gameObject.renderer);
                m_Renderers = found.ToArray();
                m_FromColors = new Color[m_Renderers.Length];
                for (int i = 0; i < m_Renderers.Length; i++) m_FromColors[i] = m_Renderers[i].material.color;
                break;
        }
    }

    private Vector3 Target(Vector3 from)
    {
        return new Vector3(m_ArgSet[0] ? m_Arg[0] : from.x, m_ArgSet[1] ? m_Arg[1] : from.y, m_ArgSet[2] ? m_Arg[2] : from.z);
    }

    private void Update()
    {
        float now = Time.realtimeSinceStartup;
        float dt = m_IgnoreTimeScale ? now - m_LastReal : Time.deltaTime;
        m_LastReal = now;
        if (m_Done) return;
        if (m_Finished) { Complete(); return; }
        if (!m_Started)
        {
            m_Delay -= dt;
            if (m_Delay > 0f) return;
            dt = -m_Delay;
            Begin();
        }
        m_Elapsed += dt;
        if (m_Loop == LoopType.none || m_Time <= 0f)
        {
            if (m_Elapsed >= m_Time - Epsilon) { Apply(1f); Complete(); }
            else Apply(m_Elapsed / m_Time);
            return;
        }
        m_Elapsed %= 2f * m_Time; // ping-pong: there and back
        float t = m_Elapsed / m_Time;
        Apply(t > 1f ? 2f - t : t);
    }

    private void Apply(float t)
    {
        float e = Ease(m_Ease, t);
        if (m_Kind != "color")
        {
            Vector3 v = new Vector3(m_From.x + (m_To.x - m_From.x) * e, m_From.y + (m_To.y - m_From.y) * e,
                m_From.z + (m_To.z - m_From.z) * e);
            if (m_Mode == Mode.ScaleTo) transform.localScale = v;
            else if (m_Mode == Mode.RotateBy) transform.eulerAngles = v;
            else transform.position = v;
            return;
        }
        for (int i = 0; i < m_Renderers.Length; i++)
        {
            Renderer r = m_Renderers[i];
            if (!r) continue;
            Color c = m_FromColors[i];
            r.material.color = new Color(Mix(c.r, 0, e), Mix(c.g, 1, e), Mix(c.b, 2, e), Mix(c.a, 3, e));
        }
    }

    private float Mix(float from, int channel, float e)
    {
        return m_ArgSet[channel] ? from + (m_Arg[channel] - from) * e : from;
    }

    private void End() { m_Done = true; Destroy(this); }

    private void Complete()
    {
        End();
        if (string.IsNullOrEmpty(m_OnComplete) || !m_OnCompleteTarget) return;
        // Like a message sent by name: every script on the target with that method gets it.
        foreach (MonoBehaviour script in m_OnCompleteTarget.GetComponents<MonoBehaviour>())
        {
            MethodInfo method = StandInMessages.Find(script.GetType(), m_OnComplete, 0);
            if (method != null) StandInMessages.Invoke(method, script, null);
        }
    }

    // ---- values -----------------------------------------------------------------------------------

    private static float Num(object v) { return Convert.ToSingle(v, CultureInfo.InvariantCulture); }

    private static bool Bool(object v) { return Convert.ToBoolean(v, CultureInfo.InvariantCulture); }

    // The enum value or its name in any case; anything else gives the first value (linear, none).
    private static T Parse<T>(object v) where T : struct, Enum
    {
        if (v is T e) return e;
        return Enum.TryParse(v.ToString(), true, out e) && Enum.IsDefined(typeof(T), e) ? e : default(T);
    }

    private static float Ease(EaseType ease, float t)
    {
        const float s2 = 1.70158f * 1.525f;
        float u = 1f - t;
        switch (ease)
        {
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
            case EaseType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, 10 - 20 * t);
            case EaseType.easeInOutBack:
                return t < 0.5f ? 2f * t * t * ((s2 + 1f) * 2f * t - s2)
                    : 1f - 2f * u * u * ((s2 + 1f) * 2f * u - s2);
            default: return t;
        }
    }
}
