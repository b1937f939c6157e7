// Stand-in for UnityEngine (engine of the game): the engine's internal scene registry, lifecycle
// calls, message dispatch by name, Invoke timers, coroutines and deferred destruction, written for
// this project. Driven one frame at a time by PlayerLoop (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> Colliders2D = new List<Collider2D>();
        internal static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        internal static readonly List<KeyValuePair<Object, double>> TimedDestroys = new List<KeyValuePair<Object, double>>();
        internal static readonly List<Object> EndOfFrameDestroys = new List<Object>();
        internal static int CreatingTemplates, SuspendLifecycle;
        internal static GameObject Constructing;
        static int s_InvokeSeq;
        const double Eps = 1e-5;

        internal sealed class InvokeEntry
        {
            public MonoBehaviour Owner; public string Method; public double Due; public float Repeat; public int Seq;
        }

        // ---- registry ----
        internal static void Register(Component c)
        {
            if (c is MonoBehaviour) Behaviours.Add((MonoBehaviour)c);
            if (c is Collider2D) Colliders2D.Add((Collider2D)c);
        }

        static void Unregister(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Behaviours.Remove(mb);
                PendingStart.Remove(mb);
                Invokes.RemoveAll(i => ReferenceEquals(i.Owner, mb));
                StopCoroutines(mb, co => true);
            }
            if (c is Collider2D) Colliders2D.Remove((Collider2D)c);
        }

        internal static IEnumerable<GameObject> RootObjects()
        {
            foreach (GameObject go in Objects.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null) yield return go;
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (wantGo) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- activation ----
        internal static void Activate(Component c)
        {
            if (c.m_Destroyed) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (mb != null) { PendingStart.Add(mb); CallMessage(mb, "Awake"); }
            }
            Behaviour b = c as Behaviour;
            if (b == null || c.m_Destroyed || !b.m_Enabled || b.m_OnEnableCalled || !c.m_GameObject.activeInHierarchy) return;
            b.m_OnEnableCalled = true;
            if (mb != null) CallMessage(mb, "OnEnable");
        }

        internal static void Deactivate(Component c, bool objectInactive)
        {
            Behaviour b = c as Behaviour;
            MonoBehaviour mb = c as MonoBehaviour;
            if (b != null && b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                if (mb != null) CallMessage(mb, "OnDisable");
            }
            if (objectInactive && mb != null) StopCoroutines(mb, co => true);
        }

        internal static List<KeyValuePair<GameObject, bool>> CaptureActive(GameObject root)
        {
            List<KeyValuePair<GameObject, bool>> list = new List<KeyValuePair<GameObject, bool>>();
            if (root.m_InScene) Capture(root, list);
            return list;
        }
        static void Capture(GameObject go, List<KeyValuePair<GameObject, bool>> list)
        {
            list.Add(new KeyValuePair<GameObject, bool>(go, go.activeInHierarchy));
            foreach (Transform c in go.transform.m_Children) Capture(c.m_GameObject, list);
        }

        internal static void ApplyActive(List<KeyValuePair<GameObject, bool>> before)
        {
            if (SuspendLifecycle > 0) return;
            foreach (KeyValuePair<GameObject, bool> kv in before)
            {
                GameObject go = kv.Key;
                if (go.m_Destroyed) continue;
                bool now = go.activeInHierarchy;
                if (now && !kv.Value) foreach (Component c in go.m_Components.ToArray()) Activate(c);
                else if (!now && kv.Value) foreach (Component c in go.m_Components.ToArray()) Deactivate(c, true);
            }
        }

        internal static void ActivateTree(GameObject root)
        {
            List<KeyValuePair<GameObject, bool>> list = CaptureActive(root);
            for (int i = 0; i < list.Count; i++) list[i] = new KeyValuePair<GameObject, bool>(list[i].Key, false);
            ApplyActive(list);
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f) TimedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
            else if (!EndOfFrameDestroys.Contains(obj)) EndOfFrameDestroys.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null) DestroyGameObject(go, true);
            else if (comp is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (comp != null)
            {
                DestroyComponent(comp, comp.m_GameObject != null && comp.m_GameObject.m_InScene && comp.m_GameObject.activeInHierarchy);
                if (comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go, bool detach)
        {
            if (go.m_Destroyed) return;
            bool active = go.m_InScene && go.activeInHierarchy;
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyGameObject(child.m_GameObject, false);
            foreach (Component c in go.m_Components.ToArray()) if (!(c is Transform)) DestroyComponent(c, active);
            go.transform.m_Destroyed = true;
            go.m_Destroyed = true;
            if (detach && go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
            Objects.Remove(go);
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.m_Destroyed) return;
            if (active) Deactivate(c, true);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && c.m_Awoken) CallMessage(mb, "OnDestroy");
            c.m_Destroyed = true;
            Unregister(c);
        }

        internal static void RunDestroys()
        {
            for (int i = TimedDestroys.Count - 1; i >= 0; i--)
            {
                if (TimedDestroys[i].Value > Time.s_Time + Eps) continue;
                if (!EndOfFrameDestroys.Contains(TimedDestroys[i].Key)) EndOfFrameDestroys.Add(TimedDestroys[i].Key);
                TimedDestroys.RemoveAt(i);
            }
            for (int round = 0; round < 100 && EndOfFrameDestroys.Count > 0; round++)
            {
                Object[] list = EndOfFrameDestroys.ToArray();
                EndOfFrameDestroys.Clear();
                foreach (Object o in list) if (Object.IsAlive(o)) DestroyNow(o);
            }
        }

        // ---- per-frame phases ----
        internal static void RunStarts()
        {
            foreach (MonoBehaviour mb in PendingStart.ToArray())
            {
                if (mb.m_Destroyed) { PendingStart.Remove(mb); continue; }
                if (!mb.m_Enabled || !mb.m_GameObject.activeInHierarchy) continue;
                PendingStart.Remove(mb);
                mb.m_Started = true;
                CallMessage(mb, "Start");
            }
        }

        internal static void RunMessage(string message)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_Enabled || !mb.m_GameObject.activeInHierarchy) continue;
                if (HasMessage(mb.GetType(), message, false)) CallMessage(mb, message);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.s_Time + time, Repeat = repeat, Seq = ++s_InvokeSeq });
        }

        internal static void RunInvokes()
        {
            List<InvokeEntry> due = Invokes.FindAll(i => i.Due <= Time.s_Time + Eps);
            due.Sort((a, b) => a.Due != b.Due ? a.Due.CompareTo(b.Due) : a.Seq.CompareTo(b.Seq));
            foreach (InvokeEntry e in due)
            {
                if (!Invokes.Contains(e)) continue;
                if (e.Repeat > 0f) e.Due += e.Repeat; else Invokes.Remove(e);
                if (!Object.IsAlive(e.Owner)) { Invokes.Remove(e); continue; }
                object r;
                if (!TryCall(e.Owner, e.Method, null, true, out r))
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = name };
            co.m_Stack.Push(routine);
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in Coroutines.ToArray())
                if (ReferenceEquals(co.m_Owner, owner) && !co.m_Done && match(co)) co.m_Done = true;
        }

        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.m_Done = true; return; }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) co.m_Done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { co.m_Stack.Push((IEnumerator)y); continue; }
                co.m_Wait = y;
                co.m_WaitFrame = Time.frameCount;
                co.m_WaitDue = y is WaitForSeconds ? Time.s_Time + ((WaitForSeconds)y).m_Seconds : 0;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            // In this stub every yield waits until at least the next frame, whatever was yielded.
            // Unity resumes a yielded WaitForEndOfFrame later in the same frame, and resumes
            // WaitForFixedUpdate after the next physics step.
            if (Time.frameCount <= co.m_WaitFrame) return false;
            object w = co.m_Wait;
            if (w is WaitForSeconds) return Time.s_Time + Eps >= co.m_WaitDue;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is Coroutine) return ((Coroutine)w).m_Done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }

        internal static void RunCoroutines()
        {
            foreach (Coroutine co in Coroutines.ToArray())
                if (!co.m_Done && Object.IsAlive(co.m_Owner) && Ready(co)) Step(co);
            Coroutines.RemoveAll(co => co.m_Done);
        }

        // ---- calls by name ----
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        // Methods so named with 0 or 1 parameter, public or not, most derived first.
        internal static MethodInfo[] Methods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Methods.TryGetValue(type, out byName)) s_Methods[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                        list.Add(m);
            return byName[name] = list.ToArray();
        }

        // Calls target.name(value) or target.name(); false when the type has no such method. With
        // no value, a one-parameter method gets its parameter's default unless noArgOnly.
        internal static bool TryCall(MonoBehaviour target, string name, object value, bool noArgOnly, out object result)
        {
            result = null;
            MethodInfo[] ms = Methods(target.GetType(), name);
            MethodInfo pick = null;
            object[] args = null;
            foreach (MethodInfo m in ms)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (value != null && ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value)) { pick = m; args = new[] { value }; break; }
                if (value == null && ps.Length == 0) { pick = m; break; }
            }
            if (pick == null)
                foreach (MethodInfo m in ms)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) { pick = m; break; }
                    if (value == null && !noArgOnly) { pick = m; Type pt = ps[0].ParameterType; args = new[] { pt.IsValueType ? Activator.CreateInstance(pt) : null }; break; }
                }
            if (pick == null)
            {
                if (ms.Length == 0 || noArgOnly) return false;
                Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the argument " + value.GetType().Name + " does not fit its parameter.");
                return true;
            }
            try { result = pick.Invoke(target, args); }
            catch (Exception e) { LogException(e); }
            return true;
        }

        internal static bool HasMessage(Type type, string name, bool withArg)
        {
            foreach (MethodInfo m in Methods(type, name)) if (withArg || m.GetParameters().Length == 0) return true;
            return false;
        }

        // A Unity message (Awake, Start, Update, OnTriggerEnter2D...): an IEnumerator result runs as a coroutine.
        internal static void CallMessage(MonoBehaviour target, string name, object arg = null)
        {
            object r;
            if (TryCall(target, name, arg, arg == null, out r) && r is IEnumerator && Object.IsAlive(target) && target.m_GameObject.activeInHierarchy)
                StartCoroutine(target, (IEnumerator)r, name);
        }

        // SendMessage: every MonoBehaviour of an active object (disabled ones included).
        internal static bool SendToObject(GameObject go, string name, object value)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return false;
            bool got = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                object r;
                got |= TryCall(mb, name, value, false, out r);
            }
            return got;
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            PlayerLoop.Exceptions.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }

        internal static void Clear()
        {
            foreach (GameObject go in Objects.ToArray()) if (go.transform.m_Parent == null) DestroyNow(go);
            Objects.Clear(); Behaviours.Clear(); Colliders2D.Clear(); PendingStart.Clear(); Coroutines.Clear();
            Invokes.Clear(); TimedDestroys.Clear(); EndOfFrameDestroys.Clear();
            CreatingTemplates = SuspendLifecycle = 0;
            Constructing = null;
        }
    }
}
