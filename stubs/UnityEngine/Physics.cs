// Stand-in for the engine's renderers, colliders, 2D rigid bodies and rays: boxes in world space, rays against their
// bounds, and a plain 2D integrator (velocity, gravity, impulses) with trigger contacts sent as OnTriggerEnter2D.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material material = new Material();
        /// <summary>The drawn size in local units; sprites set it.</summary>
        public Vector3 localSize;

        /// <summary>Seen by a camera: enabled, active, and within some enabled camera's view (or there is no camera).</summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                Camera[] cams = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                // Having no enabled camera counts as visible here; Unity calls a renderer visible
                // only after some camera, the scene view included, has rendered it.
                return cams.Length == 0 || cams.Any(c => c.Sees(bounds));
            }
        }

        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.Scale(localSize, transform.lossyScale)); }
        }
    }

    public partial class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public partial class Collider2D : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector2 offset;
        public Vector2 size = Vector2.one;

        public Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(new Vector3(size.x, size.y, 0f), transform.lossyScale);
                return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), float.MaxValue));
            }
        }
    }

    public enum ForceMode2D { Force, Impulse }

    public partial class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public float mass = 1f;
        public float gravityScale = 1f;
        internal readonly HashSet<Collider2D> touching = new HashSet<Collider2D>();

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!isKinematic)
            {
                // Velocity changes at once, and Force scales by Time.deltaTime; Unity applies the
                // force at the next physics step over the fixed time step.
                velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.deltaTime);
            }
        }
    }

    /// <summary>A 3D body: only its spin and pushes are kept; nothing moves it.</summary>
    public partial class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            // Mass and position are ignored and no spin results; Unity divides by mass and adds
            // torque when the point is off the centre of mass.
            velocity += force * Time.deltaTime;
        }
    }

    public partial class SpringJoint2D : Component
    {
        public bool enabled = true;
        public float distance;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform
        {
            // This throws when collider is null; Unity returns null then, and prefers the
            // transform of an attached rigidbody.
            get { return collider.transform; }
        }
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                // A ray that starts inside a box hits it at distance 0; Unity's raycasts miss
                // colliders that contain the ray's origin.
                if (c.enabled && Hit(c.bounds, ray, out float d) && d <= distance)
                {
                    hits.Add(new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d });
                }
            }
            // Unity gives no order for these hits.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity)
        {
            return RaycastAll(new Ray(origin, direction), distance);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float distance = float.PositiveInfinity)
        {
            RaycastHit[] hits = RaycastAll(ray, distance);
            hit = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        /// <summary>The slab test of a ray against a box: the distance where it enters.</summary>
        static bool Hit(Bounds b, Ray ray, out float distance)
        {
            float near = 0f;
            float far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i];
                float d = ray.direction[i];
                float min = b.min[i];
                float max = b.max[i];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < min || o > max)
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (min - o) / d;
                float t2 = (max - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        /// <summary>One step: moves the bodies, then sends OnTriggerEnter2D for each new overlap of a trigger.</summary>
        internal static void Step()
        {
            Rigidbody2D[] bodies = Object.FindObjectsOfType<Rigidbody2D>();
            foreach (Rigidbody2D body in bodies)
            {
                if (!body.isKinematic)
                {
                    body.velocity += gravity * body.gravityScale * Time.deltaTime;
                    body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
                    body.transform.Rotate(0f, 0f, body.angularVelocity * Time.deltaTime);
                }
            }
            Collider2D[] colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
            foreach (Rigidbody2D body in bodies)
            {
                foreach (Collider2D own in body.GetComponentsInChildren<Collider2D>().Where(c => c.enabled))
                {
                    foreach (Collider2D other in colliders)
                    {
                        if (other == own || other.GetComponentInParentBody() == body || !(own.isTrigger || other.isTrigger))
                        {
                            continue;
                        }
                        // Solid colliders pass through each other, and only the enter message is
                        // sent; Unity resolves collisions and also sends stay and exit messages.
                        bool overlap = Overlap(own.bounds, other.bounds);
                        if (overlap && body.touching.Add(other))
                        {
                            own.gameObject.SendMessage("OnTriggerEnter2D", other, SendMessageOptions.DontRequireReceiver);
                            other.gameObject.SendMessage("OnTriggerEnter2D", own, SendMessageOptions.DontRequireReceiver);
                        }
                        else if (!overlap)
                        {
                            body.touching.Remove(other);
                        }
                    }
                }
            }
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }

        static Rigidbody2D GetComponentInParentBody(this Collider2D c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                Rigidbody2D body = t.gameObject.components.OfType<Rigidbody2D>().FirstOrDefault();
                if (body != null)
                {
                    return body;
                }
            }
            return null;
        }
    }
}
