// Stand-in for UnityEngine (engine of the game): 2D colliders, Rigidbody2D, point raycasts and
// trigger messages, plus the 3D colliders as plain data, written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal Vector2 m_Offset = Vector2.zero;
        public bool isTrigger { get; set; }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                {
                    Rigidbody2D rb = t.m_GameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
        public Bounds bounds
        {
            get
            {
                Vector2 min, max;
                WorldBox(out min, out max);
                return new Bounds(new Vector3((min.x + max.x) / 2f, (min.y + max.y) / 2f, transform.position.z), new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }
        public bool OverlapPoint(Vector2 point) { return Contains(point); }

        internal virtual bool Contains(Vector2 p) { return false; }
        internal virtual void WorldBox(out Vector2 min, out Vector2 max) { min = max = (Vector2)transform.position; }
        internal bool Live { get { return !m_Destroyed && m_Enabled && m_GameObject.m_InScene && m_GameObject.activeInHierarchy; } }
    }

    public class BoxCollider2D : Collider2D
    {
        internal Vector2 m_Size = Vector2.one;
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        // The point is taken into the collider's local space (through the transform's position,
        // rotation and scale) and tested against the box offset +- size/2.
        internal override bool Contains(Vector2 p)
        {
            Transform t = transform;
            Vector3 l = t.InverseTransformPoint(new Vector3(p.x, p.y, t.position.z));
            return Math.Abs(l.x - m_Offset.x) <= m_Size.x / 2f && Math.Abs(l.y - m_Offset.y) <= m_Size.y / 2f;
        }
        internal override void WorldBox(out Vector2 min, out Vector2 max)
        {
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < 4; i++)
            {
                Vector3 c = transform.TransformPoint(new Vector3(m_Offset.x + ((i & 1) == 0 ? -0.5f : 0.5f) * m_Size.x, m_Offset.y + ((i & 2) == 0 ? -0.5f : 0.5f) * m_Size.y, 0f));
                min = new Vector2(Math.Min(min.x, c.x), Math.Min(min.y, c.y));
                max = new Vector2(Math.Max(max.x, c.x), Math.Max(max.y, c.y));
            }
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public bool isKinematic { get; set; }
        public float gravityScale { get; set; } = 1f;
        public bool simulated { get; set; } = true;
        public Vector2 velocity { get; set; }
        public float mass { get; set; } = 1f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public sealed class Physics2D
    {
        public static bool queriesHitTriggers = true;

        // Every live (enabled, on an active scene object) collider containing the point, topmost
        // first: smallest world z first (nearest the camera, which looks along +z), then the most
        // recently created. The direction is ignored: src only ever asks with Vector2.zero.
        static List<Collider2D> At(Vector2 p, int layerMask)
        {
            List<Collider2D> hits = new List<Collider2D>();
            foreach (Collider2D c in Engine.Colliders2D.ToArray())
                if (c.Live && (layerMask & (1 << c.m_GameObject.m_Layer)) != 0 && (queriesHitTriggers || !c.isTrigger) && c.Contains(p)) hits.Add(c);
            hits.Sort((a, b) =>
            {
                int z = a.transform.position.z.CompareTo(b.transform.position.z);
                return z != 0 ? z : b.m_InstanceId.CompareTo(a.m_InstanceId);
            });
            return hits;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, -5); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, -5); }
        /// <summary>
        /// Distance and direction are both ignored: the only test is whether origin lies inside a
        /// collider, so a ray that starts outside every collider hits nothing even if a collider
        /// lies along it, unlike Unity, which casts along the ray.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<Collider2D> hits = At(origin, layerMask);
            return hits.Count == 0 ? new RaycastHit2D() : new RaycastHit2D { collider = hits[0], point = origin };
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            return At(origin, -5).ConvertAll(c => new RaycastHit2D { collider = c, point = origin }).ToArray();
        }
        public static Collider2D OverlapPoint(Vector2 point)
        {
            List<Collider2D> hits = At(point, -5);
            return hits.Count == 0 ? null : hits[0];
        }
        public static Collider2D[] OverlapPointAll(Vector2 point) { return At(point, -5).ToArray(); }

        // ---- trigger messages ----
        static Dictionary<long, KeyValuePair<Collider2D, Collider2D>> s_Touching = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();

        // Pairs of live colliders whose world boxes overlap, where at least one is a trigger and at
        // least one has a Rigidbody2D (on its object or a parent), and not both on the same body:
        // OnTriggerEnter2D on the first frame, OnTriggerStay2D while it lasts, OnTriggerExit2D when
        // the overlap ends or a side is disabled, deactivated or destroyed.
        internal static void RunTriggers()
        {
            List<Collider2D> live = Engine.Colliders2D.FindAll(c => c.Live);
            int n = live.Count;
            Vector2[] min = new Vector2[n], max = new Vector2[n];
            Rigidbody2D[] rb = new Rigidbody2D[n];
            for (int i = 0; i < n; i++) { live[i].WorldBox(out min[i], out max[i]); rb[i] = live[i].attachedRigidbody; }
            Dictionary<long, KeyValuePair<Collider2D, Collider2D>> now = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    if (!live[i].isTrigger && !live[j].isTrigger) continue;
                    // Only whether a Rigidbody2D exists is checked; its simulated flag is never
                    // read, so a body with simulated false still produces trigger messages, unlike
                    // Unity, where such a body takes no part in contacts.
                    if (rb[i] == null && rb[j] == null) continue;
                    if (rb[i] != null && ReferenceEquals(rb[i], rb[j])) continue;
                    // Overlap is tested on axis-aligned world boxes, so two rotated boxes whose
                    // bounds overlap count as touching though their shapes don't; Unity tests the
                    // real shapes.
                    if (min[i].x > max[j].x || min[j].x > max[i].x || min[i].y > max[j].y || min[j].y > max[i].y) continue;
                    Collider2D a = live[i], b = live[j];
                    if (a.m_InstanceId > b.m_InstanceId) { Collider2D t = a; a = b; b = t; }
                    now[((long)a.m_InstanceId << 32) | (uint)b.m_InstanceId] = new KeyValuePair<Collider2D, Collider2D>(a, b);
                }
            Dictionary<long, KeyValuePair<Collider2D, Collider2D>> old = s_Touching;
            s_Touching = now;
            foreach (KeyValuePair<long, KeyValuePair<Collider2D, Collider2D>> kv in old)
                if (!now.ContainsKey(kv.Key)) Send(kv.Value, "OnTriggerExit2D");
            foreach (KeyValuePair<long, KeyValuePair<Collider2D, Collider2D>> kv in now)
                Send(kv.Value, old.ContainsKey(kv.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
        }

        static void Send(KeyValuePair<Collider2D, Collider2D> pair, string message)
        {
            SendTo(pair.Key, pair.Value, message);
            SendTo(pair.Value, pair.Key, message);
        }

        static void SendTo(Collider2D self, Collider2D other, string message)
        {
            GameObject go = self.m_GameObject;
            if (go == null || go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed && Engine.HasMessage(mb.GetType(), message, true)) Engine.CallMessage(mb, message, other);
            }
        }

        internal static void Reset() { s_Touching.Clear(); }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }
}
