// Stand-in for the Unity engine: axis-aligned 2D physics. Raycasts against collider bounds (triggers
// included, a ray that starts inside a collider hits it at distance 0), Dynamic bodies that fall and
// land with OnCollisionEnter2D, and trigger messages when overlaps begin and end.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        // Unity's built-in layers, and the game's own layer names numbered from 8 on first use.
        public static int NameToLayer(string layerName)
        {
            // Unknown names get a new layer number here; Unity returns -1 for a name with no
            // layer.
            int index = names.IndexOf(layerName);
            if (index >= 0 && layerName.Length > 0) return index;
            names.Add(layerName);
            return names.Count - 1;
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float gravityScale = 1f;
        public Vector2 velocity;
        [NonSerialized] internal HashSet<Collider2D> contacts = new HashSet<Collider2D>();

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        protected abstract Vector2 LocalSize { get; }

        /// <summary>
        /// Every collider is treated as the axis-aligned box around its rotated, scaled size, so
        /// rotated boxes and circles hit and overlap as boxes, unlike Unity's exact shapes.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Quaternion rotation = transform.rotation;
                Vector3 ex = rotation * new Vector3(LocalSize.x * Math.Abs(scale.x) / 2f, 0, 0);
                Vector3 ey = rotation * new Vector3(0, LocalSize.y * Math.Abs(scale.y) / 2f, 0);
                var size = new Vector3(2 * (Math.Abs(ex.x) + Math.Abs(ey.x)), 2 * (Math.Abs(ex.y) + Math.Abs(ey.y)), 0);
                return new Bounds(transform.TransformPoint(offset), size);
            }
        }

        internal bool Live { get { return !destroyed && enabledState && gameObject.inScene && gameObject.activeInHierarchy; } }

        internal Rigidbody2D Body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        protected override Vector2 LocalSize { get { return size; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        protected override Vector2 LocalSize { get { return new Vector2(2 * radius, 2 * radius); } }
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;

        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        static IEnumerable<Collider2D> Colliders()
        {
            return World.Live<Collider2D>().Where(c => c.enabledState).ToList();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = ~4)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        // All hits along the ray, nearest first.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = ~4)
        {
            float length = direction.magnitude;
            if (length == 0f) return new RaycastHit2D[0];
            Vector2 d = direction / length;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                if (Cast(origin, d, b, out float t, out Vector2 normal) && t <= distance)
                    hits.Add(new RaycastHit2D { collider = c, distance = t, normal = normal, point = origin + d * t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static bool Cast(Vector2 o, Vector2 d, Bounds b, out float t, out Vector2 normal)
        {
            t = 0f;
            normal = -d;
            Vector3 min = b.min, max = b.max;
            if (o.x >= min.x && o.x <= max.x && o.y >= min.y && o.y <= max.y) return true;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (Math.Abs(da) < 1e-9f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > enter)
                {
                    enter = t1;
                    normal = axis == 0 ? new Vector2(-Math.Sign(da), 0) : new Vector2(0, -Math.Sign(da));
                }
                exit = Math.Min(exit, t2);
            }
            t = enter;
            return enter <= exit && enter >= 0f;
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = ~4)
        {
            var area = new Bounds((pointA + pointB) / 2f, new Vector3(Math.Abs(pointA.x - pointB.x), Math.Abs(pointA.y - pointB.y), 0));
            return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Overlap(area, c.bounds)).ToArray();
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;
        }

        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Step(float deltaTime)
        {
            foreach (Rigidbody2D body in World.Live<Rigidbody2D>().ToList())
                if (body.bodyType == RigidbodyType2D.Dynamic) Fall(body, deltaTime);
            Triggers();
        }

        static bool Owns(GameObject owner, Collider2D c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
                if (t.gameObject == owner) return true;
            return false;
        }

        static void Fall(Rigidbody2D body, float deltaTime)
        {
            body.velocity += gravity * body.gravityScale * deltaTime;
            Collider2D own = body.GetComponentsInChildren<Collider2D>().FirstOrDefault(c => c.enabledState && !c.isTrigger);
            Vector2 move = body.velocity * deltaTime;
            var contacts = new HashSet<Collider2D>();
            if (own != null)
            {
                List<Collider2D> solids = Colliders().Where(c => !c.isTrigger && !Owns(body.gameObject, c)).ToList();
                move.y = Clip(own.bounds, move.y, 1, solids, contacts, ref body.velocity.y);
                body.transform.position += new Vector3(0, move.y, 0);
                move.x = Clip(own.bounds, move.x, 0, solids, contacts, ref body.velocity.x);
                body.transform.position += new Vector3(move.x, 0, 0);
            }
            else body.transform.position += (Vector3)move;
            // Only OnCollisionEnter2D is sent, with no Stay or Exit messages as Unity sends, and a
            // landing only zeroes the velocity on that axis, with no bounce or friction.
            foreach (Collider2D other in contacts.Where(c => !body.contacts.Contains(c)).ToList())
            {
                World.SendToObject(body.gameObject, "OnCollisionEnter2D", new Collision2D { collider = other });
                World.SendToObject(other.gameObject, "OnCollisionEnter2D", new Collision2D { collider = own });
            }
            body.contacts = contacts;
        }

        // Shortens a move along one axis so the box stops on the first solid in its way.
        static float Clip(Bounds b, float move, int axis, List<Collider2D> solids, HashSet<Collider2D> contacts, ref float velocity)
        {
            const float eps = 1e-4f;
            if (move == 0f) return 0f;
            float result = move;
            Collider2D stop = null;
            foreach (Collider2D c in solids)
            {
                Bounds o = c.bounds;
                bool across = axis == 1 ? o.min.x < b.max.x && o.max.x > b.min.x : o.min.y < b.max.y && o.max.y > b.min.y;
                if (!across) continue;
                float near = axis == 1 ? (move < 0 ? o.max.y - b.min.y : o.min.y - b.max.y) : (move < 0 ? o.max.x - b.min.x : o.min.x - b.max.x);
                if (move < 0 && near <= eps && near >= move - eps && near >= result - eps) { result = Math.Min(0, near); stop = c; }
                if (move > 0 && near >= -eps && near <= move + eps && near <= result + eps) { result = Math.Max(0, near); stop = c; }
            }
            if (stop != null)
            {
                contacts.Add(stop);
                velocity = 0f;
            }
            return result;
        }

        /// <summary>
        /// Only enter and exit messages are sent; Unity also sends OnTriggerStay2D each step while
        /// an overlap lasts.
        /// </summary>
        static void Triggers()
        {
            List<Collider2D> all = Colliders().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.gameObject == b.gameObject || (a.Body == null && b.Body == null)) continue;
                    if (!Overlap(a.bounds, b.bounds)) continue;
                    (Collider2D, Collider2D) pair = touching.Contains((b, a)) ? (b, a) : (a, b);
                    now.Add(pair);
                    if (touching.Contains(pair)) continue;
                    World.SendToObject(pair.Item1.gameObject, "OnTriggerEnter2D", pair.Item2);
                    World.SendToObject(pair.Item2.gameObject, "OnTriggerEnter2D", pair.Item1);
                }
            }
            foreach ((Collider2D a, Collider2D b) in touching.ToList())
            {
                // No exit is sent when either collider has been disabled or deactivated; Unity,
                // with Physics2D.callbacksOnDisable at its default, sends one.
                if (now.Contains((a, b)) || !a.Live || !b.Live) continue;
                World.SendToObject(a.gameObject, "OnTriggerExit2D", b);
                World.SendToObject(b.gameObject, "OnTriggerExit2D", a);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        internal static void Reset()
        {
            touching.Clear();
        }
    }
}
