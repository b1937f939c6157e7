// Stand-in for NGUI 3.x (UI library, global namespace): EventDelegate, written for this project.
// A delegate is either a C# callback or a target + method name resolved by reflection (private
// methods included), whose arguments come from `parameters`.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;
        public Type expectedType = typeof(void);

        [NonSerialized] object m_Value;
        [NonSerialized] bool m_HasValue;

        public Parameter() { }

        // The argument: a value set directly, else obj's member named `field`, else obj itself.
        public object value
        {
            get
            {
                if (m_HasValue) return m_Value;
                if (!ReferenceEquals(obj, null) && !string.IsNullOrEmpty(field))
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    FieldInfo f = obj.GetType().GetField(field, flags);
                    if (f != null) return f.GetValue(obj);
                    PropertyInfo p = obj.GetType().GetProperty(field, flags);
                    if (p != null) return p.GetValue(obj, null);
                }
                return obj;
            }
            set { m_Value = value; m_HasValue = true; }
        }
    }

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [SerializeField] Parameter[] mParameters;
    public bool oneShot;

    [NonSerialized] Callback mCachedCallback;
    /// <summary>
    /// This field is filled only by Set(target, methodName). After Unity deserializes a delegate
    /// that has a target and method name, it stays null, so Execute returns false and isValid is
    /// false. NGUI instead looks the method up by name on first use.
    /// </summary>
    [NonSerialized] MethodInfo mMethod;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    public MonoBehaviour target { get { return mTarget; } }
    public string methodName { get { return mMethodName; } }

    // Sized to the target method's parameter count.
    public Parameter[] parameters
    {
        get
        {
            if (mParameters == null) mParameters = new Parameter[0];
            return mParameters;
        }
    }

    public bool isValid { get { return mCachedCallback != null || (mTarget != null && mMethod != null); } }

    public bool isEnabled
    {
        get
        {
            if (mCachedCallback != null && ReferenceEquals(mTarget, null)) return true;
            return mTarget != null && mTarget.enabled;
        }
    }

    public void Set(Callback call)
    {
        Clear();
        if (call == null) return;
        mCachedCallback = call;
        mTarget = call.Target as MonoBehaviour;
        mMethodName = call.Method.Name;
        mParameters = new Parameter[0];
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        Clear();
        mTarget = target;
        mMethodName = methodName;
        if (ReferenceEquals(target, null) || string.IsNullOrEmpty(methodName)) return;
        for (Type t = target.GetType(); t != null && mMethod == null; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == methodName && !m.IsGenericMethodDefinition) { mMethod = m; break; }
        if (mMethod == null)
        {
            Debug.LogError("Could not find method '" + methodName + "' on " + target.GetType());
            mParameters = new Parameter[0];
            return;
        }
        ParameterInfo[] ps = mMethod.GetParameters();
        mParameters = new Parameter[ps.Length];
        for (int i = 0; i < ps.Length; i++) mParameters[i] = new Parameter { expectedType = ps[i].ParameterType };
    }

    public void Clear()
    {
        mTarget = null;
        mMethodName = null;
        mCachedCallback = null;
        mMethod = null;
        mParameters = null;
    }

    public bool Execute()
    {
        if (mCachedCallback != null)
        {
            mCachedCallback();
            return true;
        }
        if (mMethod == null || mTarget == null) return false;
        object[] args = new object[mParameters.Length];
        for (int i = 0; i < args.Length; i++)
        {
            Parameter p = mParameters[i];
            object v = p == null ? null : p.value;
            if (v is UnityEngine.Object && (UnityEngine.Object)v == null) v = null;
            args[i] = v;
        }
        try { mMethod.Invoke(mTarget, args); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        return true;
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return false;
        Callback cb = obj as Callback;
        if (cb != null) return mCachedCallback != null ? mCachedCallback.Equals(cb) : (mTarget == (cb.Target as MonoBehaviour) && mMethodName == cb.Method.Name);
        EventDelegate other = obj as EventDelegate;
        if (other == null) return false;
        if (mCachedCallback != null || other.mCachedCallback != null) return Equals(mCachedCallback, other.mCachedCallback);
        return mTarget == other.mTarget && string.Equals(mMethodName, other.mMethodName);
    }

    public override int GetHashCode() { return mMethodName == null ? 0 : mMethodName.GetHashCode(); }

    public override string ToString()
    {
        if (ReferenceEquals(mTarget, null)) return mMethodName ?? "[delegate]";
        return mTarget.GetType().Name + "/" + mMethodName;
    }

    // Runs every delegate of the list (the list may change while it runs); one-shot ones are removed.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del == null) { i++; continue; }
            // An exception thrown by one delegate leaves this loop, so the rest of the list does
            // not run. NGUI catches it, logs it and goes on with the next delegate.
            del.Execute();
            if (i >= list.Count) break;
            if (list[i] != del) continue;
            if (del.oneShot) { list.RemoveAt(i); continue; }
            i++;
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        foreach (EventDelegate d in list) if (d != null && d.Equals(callback)) return d;
        EventDelegate del = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(del);
        return del;
    }

    // Appends unless an equal delegate (same callback, or same target and method) is already there.
    public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev != null && ev.oneShot); }
    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null || ev == null) return;
        foreach (EventDelegate d in list) if (d != null && d.Equals(ev)) return;
        // The given instance itself goes into the list, and its oneShot is overwritten, so later
        // changes to ev show in the list. NGUI adds a new copy built from ev's target and method
        // name.
        ev.oneShot = oneShot;
        list.Add(ev);
    }
}
