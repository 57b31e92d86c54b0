// Stand-in for UnityEngine's 2D physics: bodies moved by velocity and summed forces, axis-aligned boxes, push-out
// from solids, contact messages and raycasts. No world gravity, no rotation. Not the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType;
        public float mass = 1.0f;
        [NonSerialized]
        internal Vector2 _force;

        /// <summary>
        /// Summed, and applied at the next physics step.
        /// </summary>
        public void AddForce(Vector2 _force)
        {
            this._force += _force;
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
    }

    /// <summary>
    /// An axis-aligned box around its transform's position; rotation is ignored.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1.0f, 1.0f);

        internal Vector2 center => (Vector2)transform.position + offset;
    }

    public class Collision2D
    {
        internal Collision2D(GameObject _other)
        {
            // Holds only the other object; Unity's Collision2D also gives the colliders, contacts
            // and relative velocity.
            gameObject = _other;
        }

        public GameObject gameObject { get; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D _hit) => _hit.collider;
    }

    public static class Physics2D
    {
        private const float CONTACT_MARGIN = 1e-4f;
        private static HashSet<(BoxCollider2D, BoxCollider2D)> _touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        private static readonly Dictionary<BoxCollider2D, Vector2> _lastCenters = new Dictionary<BoxCollider2D, Vector2>();

        /// <summary>
        /// The nearest enabled collider that the segment touches, one around the origin included.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 _origin, Vector2 _direction, float _distance)
        {
            var hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            Vector2 end = _origin + _direction.normalized * _distance;

            foreach (BoxCollider2D box in Boxes())
            {
                if (Crosses(_origin, end, box.center, box.size / 2, out float entry) && entry < nearest)
                {
                    nearest = entry;
                    hit.collider = box;
                }
            }

            // The hit holds only the collider; Unity's also gives the point, normal, distance and
            // fraction.
            return hit;
        }

        internal static void Reset()
        {
            _touching.Clear();
            _lastCenters.Clear();
        }

        private static List<BoxCollider2D> Boxes() => Object.FindObjectsOfType<BoxCollider2D>().Where(_box => _box.enabled).ToList();

        private static Rigidbody2D Body(Collider2D _collider) => _collider.GetComponent<Rigidbody2D>();

        private static bool IsDynamic(Collider2D _collider) => Body(_collider) && Body(_collider).bodyType == RigidbodyType2D.Dynamic;

        /// <summary>
        /// Whether the segment meets the box (centre, half size), and where along it (0 to 1) it enters.
        /// </summary>
        private static bool Crosses(Vector2 _from, Vector2 _to, Vector2 _center, Vector2 _half, out float _entry)
        {
            float entry = 0.0f, exit = 1.0f;

            bool Slab(float _start, float _end, float _middle, float _extent)
            {
                float delta = _end - _start;

                if (Math.Abs(delta) < 1e-9f)
                {
                    return Math.Abs(_start - _middle) <= _extent;
                }

                float near = (_middle - _extent - _start) / delta, far = (_middle + _extent - _start) / delta;

                entry = Math.Max(entry, Math.Min(near, far));
                exit = Math.Min(exit, Math.Max(near, far));
                return entry <= exit;
            }

            bool crosses = Slab(_from.x, _to.x, _center.x, _half.x) && Slab(_from.y, _to.y, _center.y, _half.y);

            _entry = entry;
            return crosses;
        }

        /// <summary>
        /// One physics step: forces, motion, push-out of dynamic bodies from solids, then the contact messages of
        /// each pair that starts to touch, the moving boxes swept over the step.
        /// </summary>
        internal static void Step(float _step)
        {
            foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
            {
                _lastCenters.TryAdd(box, box.center);
            }

            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body.bodyType == RigidbodyType2D.Dynamic)
                {
                    body.velocity += body._force / body.mass * _step;
                }
                else if (body.bodyType == RigidbodyType2D.Static)
                {
                    body.velocity = Vector2.zero;
                }

                body._force = Vector2.zero;
                body.transform.position = body.transform.position + (Vector3)(body.velocity * _step);
            }

            List<BoxCollider2D> boxes = Boxes();
            List<BoxCollider2D> solids = boxes.Where(_box => !_box.isTrigger && !IsDynamic(_box)).ToList();

            foreach (BoxCollider2D box in boxes.Where(_box => !_box.isTrigger && IsDynamic(_box)))
            {
                foreach (BoxCollider2D solid in solids)
                {
                    PushOut(Body(box), box, solid);
                }
            }

            var touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            var starting = new List<(BoxCollider2D, BoxCollider2D)>();

            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];

                    // Any non-trigger pair with a body counts here, while in Unity a kinematic
                    // body by default reports no collision with a static or kinematic one.
                    if ((Body(a) || Body(b)) && Touch(a, b))
                    {
                        touching.Add((a, b));

                        if (!_touching.Contains((a, b)) && !_touching.Contains((b, a)))
                        {
                            starting.Add((a, b));
                        }
                    }
                }
            }

            _touching = touching;
            _lastCenters.Clear();

            foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
            {
                _lastCenters[box] = box.center;
            }

            // Only the enter messages are sent; Unity also sends the stay and exit ones.
            foreach (var (a, b) in starting)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Engine.SendMessage(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.SendMessage(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    Engine.SendMessage(a.gameObject, "OnCollisionEnter2D", new Collision2D(b.gameObject));
                    Engine.SendMessage(b.gameObject, "OnCollisionEnter2D", new Collision2D(a.gameObject));
                }
            }
        }

        private static void PushOut(Rigidbody2D _body, BoxCollider2D _box, BoxCollider2D _solid)
        {
            Vector2 distance = _box.center - _solid.center;
            float depthX = (_box.size.x + _solid.size.x) / 2 - Math.Abs(distance.x);
            float depthY = (_box.size.y + _solid.size.y) / 2 - Math.Abs(distance.y);

            if (depthX <= 0.0f || depthY <= 0.0f)
            {
                return;
            }

            if (depthX < depthY)
            {
                _body.transform.position = _body.transform.position + new Vector3(Mathf.Sign(distance.x) * depthX, 0.0f, 0.0f);
                _body.velocity.x = 0.0f;
            }
            else
            {
                _body.transform.position = _body.transform.position + new Vector3(0.0f, Mathf.Sign(distance.y) * depthY, 0.0f);
                _body.velocity.y = 0.0f;
            }
        }

        /// <summary>
        /// Whether a's box, moved over the step relative to b's, touched b's at any point of it.
        /// </summary>
        private static bool Touch(BoxCollider2D _a, BoxCollider2D _b)
        {
            Vector2 motion = Motion(_a) - Motion(_b);
            Vector2 reach = (_a.size + _b.size) / 2 + new Vector2(CONTACT_MARGIN, CONTACT_MARGIN);

            return Crosses(_a.center - motion, _a.center, _b.center, reach, out _);
        }

        private static Vector2 Motion(BoxCollider2D _box) => _lastCenters.TryGetValue(_box, out Vector2 last) ? _box.center - last : Vector2.zero;
    }
}
