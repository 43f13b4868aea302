// Stand-in for Unity's 2D physics: axis-aligned boxes only. Dynamic bodies fall and are pushed
// out of solid colliders against their motion; touching pairs send OnCollisionEnter2D and
// overlapping triggers OnTriggerEnter2D/OnTriggerExit2D; BoxCast sweeps a box along an axis.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each Simulate step applies gravity and drag to non-kinematic bodies and moves them one axis
    /// at a time, pushing their solid boxes out of the others. It then compares active collider
    /// boxes pairwise, sends enter messages for new touching or overlapping pairs, and sends exit
    /// messages for trigger pairs that have ended. GetContacts only counts those pairs and leaves
    /// the ContactPoint2D array unfilled, unlike Unity, which fills it.
    /// </summary>
    public struct ContactPoint2D { }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float drag;
        /// <summary>
        /// Simulate skips a kinematic body, so it never moves even when it has a velocity, unlike
        /// Unity, where a kinematic body still moves by its velocity.
        /// </summary>
        public bool isKinematic;

        /// <summary>Number of colliders touching this body's colliders, up to the array's length.</summary>
        public int GetContacts(ContactPoint2D[] contacts) =>
            System.Math.Min(contacts.Length, Physics2D.s_Contacts.Count(p => p.Item1.attachedRigidbody == this || p.Item2.attachedRigidbody == this));
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal virtual Vector2 Size => Vector2.zero;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal Vector2 Min => (Vector2)transform.position + offset - Size / 2f;
        internal Vector2 Max => (Vector2)transform.position + offset + Size / 2f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 Size => size;
    }

    /// <summary>
    /// Treated as a box one radius wide and two tall: the middle of the circle, the part that can
    /// rest on a ledge (a round body slides off a corner).
    /// </summary>
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 Size => new Vector2(radius, radius * 2f);
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.attachedRigidbody != null ? collider.attachedRigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName) => System.Array.IndexOf(Engine.LayerNames, layerName);
        public static string LayerToName(int layer) => Engine.LayerNames[layer] ?? "";

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | (1 << l));
    }

    public static class Physics2D
    {
        private const float k_Skin = 1e-4f;
        private const float k_Touch = 0.01f;
        private static readonly HashSet<(int, int)> s_Ignored = new HashSet<(int, int)>();
        internal static HashSet<(Collider2D, Collider2D)> s_Contacts = new HashSet<(Collider2D, Collider2D)>();
        private static HashSet<(Collider2D, Collider2D)> s_Triggers = new HashSet<(Collider2D, Collider2D)>();

        public static Vector2 gravity = new Vector2(0, -9.81f);

        /// <summary>
        /// There is no argument to turn ignoring back off, unlike Unity's IgnoreLayerCollision;
        /// only Reset clears the set.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            s_Ignored.Add((layer1, layer2));
            s_Ignored.Add((layer2, layer1));
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => s_Ignored.Contains((layer1, layer2));

        internal static void Reset()
        {
            s_Ignored.Clear();
            s_Contacts.Clear();
            s_Triggers.Clear();
        }

        private static bool Overlap(Vector2 aMin, Vector2 aMax, Vector2 bMin, Vector2 bMax, float margin) =>
            aMin.x < bMax.x + margin && aMax.x > bMin.x - margin && aMin.y < bMax.y + margin && aMax.y > bMin.y - margin;

        private static bool Collides(Collider2D a, Rigidbody2D aBody, Collider2D b, Rigidbody2D bBody) =>
            a != b && (aBody == null || aBody != bBody) && !GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);

        private static List<Collider2D> Colliders() =>
            Engine.Components.OfType<Collider2D>().Where(c => c.isActiveAndEnabled).ToList();

        internal static void Simulate(float dt)
        {
            List<Collider2D> colliders = Colliders();
            Dictionary<Collider2D, Rigidbody2D> bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            foreach (Rigidbody2D body in Engine.Components.OfType<Rigidbody2D>().Where(b => !b.isKinematic && b.gameObject.activeInHierarchy).ToList())
            {
                body.velocity += gravity * body.gravityScale * dt;
                body.velocity *= 1f / (1f + body.drag * dt);
                List<Collider2D> own = colliders.Where(c => bodies[c] == body && !c.isTrigger).ToList();
                List<Collider2D> others = colliders.Where(o => !o.isTrigger && own.Any(c => Collides(c, body, o, bodies[o]))).ToList();
                Move(body, own, others, 0, body.velocity.x * dt);
                Move(body, own, others, 1, body.velocity.y * dt);
            }

            var bounds = colliders.ToDictionary(c => c, c => (c.Min, c.Max));
            var contacts = new HashSet<(Collider2D, Collider2D)>();
            var triggers = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider2D a = colliders[i];
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D b = colliders[j];
                    Rigidbody2D aBody = bodies[a], bBody = bodies[b];
                    if ((aBody == null && bBody == null) || !Collides(a, aBody, b, bBody))
                    {
                        continue;
                    }
                    var (aMin, aMax) = bounds[a];
                    var (bMin, bMax) = bounds[b];
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (Overlap(aMin, aMax, bMin, bMax, -k_Skin))
                        {
                            triggers.Add((a, b));
                        }
                    }
                    else if ((IsDynamic(aBody) || IsDynamic(bBody)) && Overlap(aMin, aMax, bMin, bMax, k_Touch))
                    {
                        contacts.Add((a, b));
                    }
                }
            }

            HashSet<(Collider2D, Collider2D)> oldContacts = s_Contacts, oldTriggers = s_Triggers;
            s_Contacts = contacts;
            s_Triggers = triggers;
            // Only OnCollisionEnter2D is sent for solid pairs, never the OnCollisionStay2D or
            // OnCollisionExit2D that Unity sends.
            foreach (var (a, b) in contacts.Where(p => !oldContacts.Contains(p)).ToList())
            {
                Send(a, "OnCollisionEnter2D", new Collision2D { collider = b });
                Send(b, "OnCollisionEnter2D", new Collision2D { collider = a });
            }
            foreach (var (a, b) in triggers.Where(p => !oldTriggers.Contains(p)).ToList())
            {
                Send(a, "OnTriggerEnter2D", b);
                Send(b, "OnTriggerEnter2D", a);
            }
            foreach (var (a, b) in oldTriggers.Where(p => !triggers.Contains(p) && !p.Item1.m_Destroyed && !p.Item2.m_Destroyed).ToList())
            {
                Send(a, "OnTriggerExit2D", b);
                Send(b, "OnTriggerExit2D", a);
            }
        }

        private static bool IsDynamic(Rigidbody2D body) => body != null && !body.isKinematic;

        private static void Send(Collider2D target, string message, object argument)
        {
            if (target.m_Destroyed)
            {
                return;
            }
            foreach (MonoBehaviour mb in target.gameObject.m_Components.OfType<MonoBehaviour>().Where(m => m.isActiveAndEnabled).ToList())
            {
                Engine.Call(mb, message, argument);
            }
        }

        /// <summary>Moves the body along one axis, then pushes it out of solid colliders against that motion.</summary>
        private static void Move(Rigidbody2D body, List<Collider2D> own, List<Collider2D> others, int axis, float delta)
        {
            body.transform.position += axis == 0 ? new Vector3(delta, 0) : new Vector3(0, delta);
            if (axis == 0 && delta == 0f)
            {
                return;
            }
            foreach (Collider2D mine in own)
            {
                foreach (Collider2D other in others)
                {
                    if (!Overlap(mine.Min, mine.Max, other.Min, other.Max, -k_Skin))
                    {
                        continue;
                    }
                    float push = axis == 0
                        ? (delta > 0 ? other.Min.x - mine.Max.x : other.Max.x - mine.Min.x)
                        : (delta > 0 ? other.Min.y - mine.Max.y : other.Max.y - mine.Min.y);
                    body.transform.position += axis == 0 ? new Vector3(push, 0) : new Vector3(0, push);
                    body.velocity = axis == 0 ? new Vector2(0, body.velocity.y) : new Vector2(body.velocity.x, 0);
                }
            }
        }

        /// <summary>The first solid collider in the mask met by the box swept from origin along direction.</summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            // The angle is ignored, and the first overlapping collider in component order is
            // returned rather than the nearest along the sweep, unlike Unity.
            Vector2 end = origin + direction * distance;
            Vector2 min = new Vector2(System.Math.Min(origin.x, end.x), System.Math.Min(origin.y, end.y)) - size / 2f;
            Vector2 max = new Vector2(System.Math.Max(origin.x, end.x), System.Math.Max(origin.y, end.y)) + size / 2f;
            Collider2D hit = Colliders().FirstOrDefault(c => !c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0
                && Overlap(min, max, c.Min, c.Max, 0f));
            return new RaycastHit2D { collider = hit };
        }
    }
}
