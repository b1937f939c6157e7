// Stand-in for iTween (the Hashtable-driven tween library): MoveTo, ScaleBy, Pause, Resume and Hash, written for
// this project. Each call adds an iTween component to the target that runs on the engine clock (Time.deltaTime),
// eases the position or scale over "time" after "delay", then sends "oncomplete" (with "oncompleteparams") to
// "oncompletetarget" (default: the target) and removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// iTween defines many more ease types (the quad, cubic, sine, bounce and elastic families,
    /// punch and others); this stub knows only these five, and any other name falls back to
    /// easeOutExpo.
    /// </summary>
    public enum EaseType
    {
        linear,
        spring,
        easeOutBack,
        easeOutExpo,
        easeInOutExpo
    }

    public string type;
    public string method;
    public bool isRunning;
    public bool isPaused;

    Hashtable m_Args;
    float m_Time;
    float m_DelayLeft;
    float m_Elapsed;
    bool m_IsLocal;
    EaseType m_Ease;
    Vector3 m_From;
    Vector3 m_To;
    bool m_Done;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        // iTween logs an error and returns null when given an odd number of arguments; this stub
        // silently drops the last, unpaired one.
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
    public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, args, "scale", "by"); }

    public static void Pause(GameObject target)
    {
        foreach (iTween item in target.GetComponents<iTween>()) item.isPaused = true;
    }

    public static void Resume(GameObject target)
    {
        foreach (iTween item in target.GetComponents<iTween>()) item.isPaused = false;
    }

    static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        Hashtable clean = new Hashtable();
        foreach (DictionaryEntry e in args) clean[e.Key.ToString().ToLowerInvariant()] = e.Value;

        // A new tween of the same kind replaces the running one; an identical one is dropped.
        foreach (iTween item in target.GetComponents<iTween>())
        {
            if (item.m_Done || item.type != type) continue;
            if (item.method == method && SameArgs(item.m_Args, clean)) return;
            item.Dispose();
        }

        iTween tween = target.AddComponent<iTween>();
        tween.type = type;
        tween.method = method;
        tween.m_Args = clean;
        tween.m_Time = clean.Contains("time") ? Convert.ToSingle(clean["time"]) : 1f;
        tween.m_DelayLeft = clean.Contains("delay") ? Convert.ToSingle(clean["delay"]) : 0f;
        tween.m_IsLocal = clean.Contains("islocal") && Convert.ToBoolean(clean["islocal"]);
        // Only time, delay, islocal, easetype, position or amount, x, y, z and the oncomplete keys
        // are read; iTween also honours keys such as speed, looptype, onstart and onupdate, which
        // this stub ignores.
        tween.m_Ease = ParseEase(clean["easetype"]);
    }

    static bool SameArgs(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count) return false;
        foreach (DictionaryEntry e in a)
            if (!b.Contains(e.Key) || !Equals(e.Value, b[e.Key])) return false;
        return true;
    }

    static EaseType ParseEase(object value)
    {
        if (value is EaseType) return (EaseType)value;
        string s = value as string;
        if (s != null)
        {
            foreach (EaseType t in Enum.GetValues(typeof(EaseType)))
                if (string.Equals(t.ToString(), s, StringComparison.OrdinalIgnoreCase)) return t;
        }
        return EaseType.easeOutExpo;
    }

    void Dispose()
    {
        m_Done = true;
        isRunning = false;
        Destroy(this);
    }

    Vector3 Current
    {
        get
        {
            if (type == "scale") return transform.localScale;
            return m_IsLocal ? transform.localPosition : transform.position;
        }
        set
        {
            if (type == "scale") transform.localScale = value;
            else if (m_IsLocal) transform.localPosition = value;
            else transform.position = value;
        }
    }

    void Begin()
    {
        m_From = Current;
        if (type == "scale")
        {
            Vector3 amount = m_Args.Contains("amount") ? (Vector3)m_Args["amount"] : Vector3.one;
            ReadAxes(ref amount);
            m_To = Vector3.Scale(m_From, amount);
        }
        else
        {
            m_To = m_From;
            object pos = m_Args["position"];
            if (pos is Vector3) m_To = (Vector3)pos;
            else if (pos is Transform) m_To = m_IsLocal ? ((Transform)pos).localPosition : ((Transform)pos).position;
            ReadAxes(ref m_To);
        }
        isRunning = true;
    }

    void ReadAxes(ref Vector3 v)
    {
        if (m_Args.Contains("x")) v.x = Convert.ToSingle(m_Args["x"]);
        if (m_Args.Contains("y")) v.y = Convert.ToSingle(m_Args["y"]);
        if (m_Args.Contains("z")) v.z = Convert.ToSingle(m_Args["z"]);
    }

    void Update()
    {
        if (m_Done || isPaused) return;
        if (m_DelayLeft > 0f)
        {
            m_DelayLeft -= Time.deltaTime;
            return;
        }
        if (!isRunning) Begin();

        m_Elapsed += Time.deltaTime;
        float p = m_Time > 0f ? m_Elapsed / m_Time : 1f;
        if (p < 1f)
        {
            Current = Vector3.LerpUnclamped(m_From, m_To, Ease(m_Ease, p));
            return;
        }
        Current = m_To;
        Complete();
    }

    void Complete()
    {
        m_Done = true;
        isRunning = false;
        string callback = m_Args["oncomplete"] as string;
        if (!string.IsNullOrEmpty(callback))
        {
            GameObject receiver = m_Args["oncompletetarget"] as GameObject ?? gameObject;
            if (receiver != null)
                receiver.SendMessage(callback, m_Args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        }
        Destroy(this);
    }

    // Each curve maps 0 to 0 and 1 to 1; spring and easeOutBack overshoot on the way.
    static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.spring:
                // This curve is not iTween's spring formula; both start at 0, overshoot and settle
                // at 1, but the intermediate values differ.
                return 1f - Mathf.Cos(t * Mathf.PI * 2.5f) * Mathf.Exp(-6f * t);
            case EaseType.easeOutBack:
            {
                const float k = 1.70158f;
                float u = t - 1f;
                return 1f + (k + 1f) * u * u * u + k * u * u;
            }
            case EaseType.easeOutExpo:
                return 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInOutExpo:
                if (t <= 0f) return 0f;
                if (t < 0.5f) return Mathf.Pow(2f, 20f * t - 10f) / 2f;
                return (2f - Mathf.Pow(2f, 10f - 20f * t)) / 2f;
            default:
                return t;
        }
    }
}
