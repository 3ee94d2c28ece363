// Stand-in for Unity's 2D physics: a Rigidbody2D moves its transform by its velocity each step (no
// gravity, no solving); enabled BoxCollider2Ds of active objects are axis-aligned boxes, and pairs
// that overlap, where one has a body and they are not on the same one, get the trigger or collision
// Enter/Stay/Exit messages. Layers can be set to ignore each other, as in the project settings.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only velocity and position exist on this body. Unity's Rigidbody2D also has body type, mass,
    /// gravity scale and forces, and none of these are modelled here.
    /// </summary>
    public class Rigidbody2D : Component
    {
        private Vector2 m_velocity;

        public Vector2 velocity
        {
            get => m_velocity;
            set => m_velocity = value;
        }

        public Vector2 position
        {
            get => transform.position;
            // Setting position moves the transform at once. In Unity, the Transform follows a
            // Rigidbody2D.position change only after the next physics step.
            set => transform.position = value;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public static class Physics2D
    {
        private static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        private static Dictionary<(int, int), (BoxCollider2D a, BoxCollider2D b)> contacts = new Dictionary<(int, int), (BoxCollider2D a, BoxCollider2D b)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignored.Add((layer1, layer2));
                ignored.Add((layer2, layer1));
            }
            else
            {
                ignored.Remove((layer1, layer2));
                ignored.Remove((layer2, layer1));
            }
        }

        internal static void Clear()
        {
            contacts.Clear();
            ignored.Clear();
        }

        private static bool Live(BoxCollider2D c) => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;

        private static (Vector2 min, Vector2 max) Bounds(BoxCollider2D c)
        {
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 max = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < 4; i++)
            {
                Vector2 corner = new Vector2(c.offset.x + c.size.x * (i % 2 == 0 ? -0.5f : 0.5f), c.offset.y + c.size.y * (i < 2 ? -0.5f : 0.5f));
                Vector3 w = c.transform.TransformPoint(corner);
                min = new Vector2(System.Math.Min(min.x, w.x), System.Math.Min(min.y, w.y));
                max = new Vector2(System.Math.Max(max.x, w.x), System.Math.Max(max.y, w.y));
            }
            return (min, max);
        }

        internal static void Step(List<GameObject> active)
        {
            foreach (GameObject g in active)
            {
                Rigidbody2D rb = g.GetComponent<Rigidbody2D>();
                if (rb != null && rb.velocity != Vector2.zero)
                {
                    rb.transform.position += (Vector3)(rb.velocity * Engine.FIXED_STEP);
                }
            }

            List<BoxCollider2D> colliders = active.SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(c => c.enabled && !c.destroyed).ToList();
            var bounds = colliders.Select(Bounds).ToList();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToList();
            var now = new Dictionary<(int, int), (BoxCollider2D a, BoxCollider2D b)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if ((bodies[i] is null && bodies[j] is null) || ReferenceEquals(bodies[i], bodies[j])
                        || ignored.Contains((colliders[i].gameObject.layer, colliders[j].gameObject.layer)))
                    {
                        continue;
                    }
                    if (bounds[i].min.x < bounds[j].max.x && bounds[j].min.x < bounds[i].max.x
                        && bounds[i].min.y < bounds[j].max.y && bounds[j].min.y < bounds[i].max.y)
                    {
                        BoxCollider2D a = colliders[i], b = colliders[j];
                        now[a.id < b.id ? (a.id, b.id) : (b.id, a.id)] = (a, b);
                    }
                }
            }

            var previous = contacts;
            contacts = now;
            foreach (var pair in now)
            {
                Dispatch(pair.Value.a, pair.Value.b, previous.ContainsKey(pair.Key) ? "Stay2D" : "Enter2D");
            }
            foreach (var pair in previous)
            {
                // An Exit message goes out only if both colliders are still enabled, active and
                // not destroyed. So disabling or destroying one of a touching pair sends no Exit
                // here, unlike Unity, whose Physics2D.callbacksOnDisable setting (on by default)
                // sends the Exit callbacks in that case.
                if (!now.ContainsKey(pair.Key) && Live(pair.Value.a) && Live(pair.Value.b))
                {
                    Dispatch(pair.Value.a, pair.Value.b, "Exit2D");
                }
            }
        }

        private static void Dispatch(BoxCollider2D a, BoxCollider2D b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            Notify(a, b, phase, trigger);
            Notify(b, a, phase, trigger);
        }

        /// <summary>
        /// Tells self's object, and its body's object when that differs, about other.
        /// </summary>
        private static void Notify(BoxCollider2D self, BoxCollider2D other, string phase, bool trigger)
        {
            if (!Live(self) || !Live(other))
            {
                return;
            }
            Rigidbody2D other_body = other.attachedRigidbody;
            object arg = trigger ? other : new Collision2D { collider = other, gameObject = other_body is null ? other.gameObject : other_body.gameObject };
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            Rigidbody2D body = self.attachedRigidbody;
            List<GameObject> targets = new List<GameObject> { self.gameObject };
            if (!(body is null) && body.gameObject != self.gameObject)
            {
                targets.Add(body.gameObject);
            }
            foreach (GameObject g in targets)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                    {
                        Engine.Send(mb, message, arg);
                    }
                }
            }
        }
    }
}
