// A plain stand-in for the Unity engine's 2D physics: gravity, landing on solid boxes, overlap
// queries and contact messages; no rotation, friction, bounce or sideways pushing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };

        /// <summary>
        /// Unlike Unity, where a name with no defined layer gives -1, this stub registers any
        /// unknown name as a new layer, so indices follow the order in which names are first asked
        /// for, with Default at 0.
        /// </summary>
        public static int NameToLayer(string name)
        {
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }

        /// <summary>
        /// Bits are added with Sum rather than ORed as in Unity, so a name given twice yields a
        /// different mask.
        /// </summary>
        public static int GetMask(params string[] layers) => layers.Sum(n => 1 << NameToLayer(n));
    }

    public class Rigidbody2D : Component
    {
        public float mass = 1f, gravityScale = 1f;
        public Vector2 velocity;
        public bool isKinematic, fixedAngle;

        public void AddForce(Vector2 force)
        {
            if (!isKinematic) velocity += force / mass * Time.fixedDeltaTime;
        }

        public void AddTorque(float torque) { } // bodies do not turn here
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal virtual Vector2 Size => Vector2.zero;
        public Bounds bounds => new Bounds((Vector2)transform.position + offset, Size);
        internal Rigidbody2D Body => GetComponentInParent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 Size => size;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public static class Physics2D
    {
        const float Gravity = -9.81f, Touch = 0.01f, StepUp = 0.25f;
        static readonly HashSet<int> ignored = new HashSet<int>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// Unity's version takes a third flag that can turn collisions back on; here pairs can only
        /// be added, in both orders, and stay ignored.
        /// </summary>
        public static void IgnoreLayerCollision(int a, int b)
        {
            ignored.Add(a * 32 + b);
            ignored.Add(b * 32 + a);
        }

        static bool Collide(Collider2D a, Collider2D b) => !ignored.Contains(a.gameObject.layer * 32 + b.gameObject.layer);

        static IEnumerable<Collider2D> Colliders() =>
            Host.Components().OfType<Collider2D>().Where(c => c.enabled).ToList();

        static bool Overlap(Bounds a, Vector3 min, Vector3 max, float slack) =>
            a.min.x <= max.x + slack && a.max.x >= min.x - slack && a.min.y <= max.y + slack && a.max.y >= min.y - slack;

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0).Where(c =>
            {
                var b = c.bounds;
                float dx = Mathf.Clamp(point.x, b.min.x, b.max.x) - point.x, dy = Mathf.Clamp(point.y, b.min.y, b.max.y) - point.y;
                return dx * dx + dy * dy <= radius * radius;
            }).ToArray();

        public static Collider2D[] OverlapAreaAll(Vector2 a, Vector2 b, int layerMask) =>
            Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && Overlap(c.bounds,
                new Vector2(System.Math.Min(a.x, b.x), System.Math.Min(a.y, b.y)),
                new Vector2(System.Math.Max(a.x, b.x), System.Math.Max(a.y, b.y)), 0)).ToArray();

        /// <summary>One step a frame: bodies fall and land, then contacts that begin are reported.</summary>
        internal static void Step()
        {
            // Each collider with the body that carries it, found once a step.
            var colliders = Colliders().Select(c => (c, body: c.Body)).ToList();
            foreach (var body in Host.Components().OfType<Rigidbody2D>().Where(b => !b.isKinematic).ToList())
            {
                body.velocity.y += Gravity * body.gravityScale * Time.deltaTime;
                var box = body.GetComponent<Collider2D>();
                float before = box != null ? box.bounds.min.y : 0;
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
                if (box == null || box.isTrigger || !box.enabled || body.velocity.y > 0) continue;
                // Comes down onto a solid collider that no dynamic body carries: stop on top of it.
                var b = box.bounds;
                float? top = null;
                foreach (var (c, carrier) in colliders)
                {
                    var cb = c.bounds;
                    if (c.isTrigger || c.gameObject == body.gameObject || !Collide(box, c) || carrier != null && !carrier.isKinematic) continue;
                    if (b.min.x < cb.max.x && b.max.x > cb.min.x && b.min.y < cb.max.y && b.max.y > cb.min.y && before >= cb.max.y - StepUp)
                        top = System.Math.Max(top ?? cb.max.y, cb.max.y);
                }
                if (top == null) continue;
                body.transform.position += new Vector3(0, top.Value - b.min.y, 0);
                body.velocity.y = 0;
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            var list = colliders.Select(x => (x.c, x.body, bounds: x.c.bounds)).ToList();
            for (int i = 0; i < list.Count; i++)
                for (int j = i + 1; j < list.Count; j++)
                {
                    var (a, ab, abox) = list[i];
                    var (b, bb, bbox) = list[j];
                    if (a.gameObject != b.gameObject && (ab != null || bb != null) && ab != bb && Collide(a, b)
                        && Overlap(abox, bbox.min, bbox.max, Touch))
                        now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            var begun = now.Where(p => !touching.Contains(p)).ToList();
            touching = now;
            foreach (var (a, b) in begun)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Host.Send(a.gameObject, "OnTriggerEnter2D", b);
                    Host.Send(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    Host.Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                    Host.Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                }
            }
        }
    }
}
