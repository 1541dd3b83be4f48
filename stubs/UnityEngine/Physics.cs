// Stand-in for the Unity engine, not the engine: box colliders, raycasts, rigidbody motion
// (no gravity, no collisions), trigger events and camera projection.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }

        /// <summary>
        /// Only BoxCollider overrides these, so any other collider is never hit by a ray and its
        /// bounds shrink to the single point at its position.
        /// </summary>
        internal virtual bool Raycast(Vector3 origin, Vector3 dir, out float distance) { distance = 0; return false; }
        internal virtual void Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        // Slab test in the box's own space; a box that holds the origin is not hit.
        internal override bool Raycast(Vector3 origin, Vector3 dir, out float distance)
        {
            distance = 0;
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 s = transform.lossyScale;
            Vector3 o = inv * (origin - transform.position);
            Vector3 d = inv * dir;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float half = Mathf.Abs(size[i] * s[i]) / 2, c = center[i] * s[i];
                float lo = c - half - o[i], hi = c + half - o[i];
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (lo > 0 || hi < 0) return false;
                    continue;
                }
                float t1 = lo / d[i], t2 = hi / d[i];
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                tMin = System.Math.Max(tMin, t1);
                tMax = System.Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            if (tMin <= 0) return false;
            distance = tMin;
            return true;
        }

        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + Vector3.Scale(size / 2, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                Vector3 p = transform.TransformPoint(corner);
                min = new Vector3(System.Math.Min(min.x, p.x), System.Math.Min(min.y, p.y), System.Math.Min(min.z, p.z));
                max = new Vector3(System.Math.Max(max.x, p.x), System.Math.Max(max.y, p.y), System.Math.Max(max.z, p.z));
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(origin, direction, out RaycastHit hit, maxDistance, layerMask);
        }

        // Nearest hit within the distance; triggers are hit, as by Unity's default.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float best = maxDistance;
            foreach (Collider c in Active())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Raycast(origin, dir, out float d) && d <= best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = c, distance = d, point = origin + dir * d };
                }
            }
            return hitInfo.collider != null;
        }

        static List<Collider> Active()
        {
            List<Collider> list = new List<Collider>();
            foreach (Component c in Engine.components)
                if (c is Collider col && col.enabled && !col.destroyed && col.gameObject.activeInHierarchy) list.Add(col);
            return list;
        }

        internal static void Reset() { touching.Clear(); }

        // Moves rigidbodies, then sends OnTriggerEnter/Exit to both sides of each trigger and
        // collider with a Rigidbody that start or stop overlapping.
        internal static void Step()
        {
            foreach (Component c in Engine.components.ToArray())
                if (c is Rigidbody r && !r.destroyed && r.gameObject.activeInHierarchy)
                    r.transform.position += r.velocity * Time.deltaTime;

            List<Collider> all = Active();
            List<Collider> bodies = all.FindAll(c => c.attachedRigidbody != null);
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in all)
            {
                if (!trigger.isTrigger) continue;
                trigger.Bounds(out Vector3 aMin, out Vector3 aMax);
                // A trigger is only paired with colliders that have a Rigidbody, so a trigger that
                // carries the Rigidbody never meets a collider without one; Unity reports such a
                // pair when either side has a Rigidbody.
                foreach (Collider other in bodies)
                {
                    if (other == trigger || other.attachedRigidbody == trigger.attachedRigidbody) continue;
                    other.Bounds(out Vector3 bMin, out Vector3 bMax);
                    // Overlap is tested on world-aligned boxes around each collider, so rotated
                    // boxes can count as touching where Unity's exact shapes do not.
                    if (aMin.x <= bMax.x && bMin.x <= aMax.x && aMin.y <= bMax.y && bMin.y <= aMax.y && aMin.z <= bMax.z && bMin.z <= aMax.z)
                        now.Add((trigger, other));
                }
            }
            // Only enter and exit are sent; there is no OnTriggerStay for pairs that keep
            // overlapping, and no collision messages at all.
            foreach ((Collider, Collider) pair in now)
                if (!touching.Contains(pair)) Notify(pair, "OnTriggerEnter");
            foreach ((Collider, Collider) pair in touching)
                if (!now.Contains(pair) && pair.Item1 && pair.Item2) Notify(pair, "OnTriggerExit");
            touching = now;
        }

        static void Notify((Collider trigger, Collider other) pair, string message)
        {
            SendAll(pair.trigger.gameObject, message, pair.other);
            SendAll(pair.other.gameObject, message, pair.trigger);
            GameObject body = pair.other.attachedRigidbody.gameObject;
            if (body != pair.other.gameObject) SendAll(body, message, pair.trigger);
        }

        static void SendAll(GameObject go, string message, Collider other)
        {
            foreach (Component c in go.GetComponents<MonoBehaviour>())
                Engine.Send(c, message, other);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The first active camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Component c in Engine.components)
                    if (c is Camera cam && !cam.destroyed && cam.enabled && cam.gameObject.activeInHierarchy && cam.tag == "MainCamera")
                        return cam;
                return null;
            }
        }

        // Half the view's height at the given depth.
        float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        }

        // z is the depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(l.z);
            if (h == 0) h = 1e-6f;
            return new Vector3((l.x / (h * aspect) + 1) / 2 * Screen.width, (l.y / h + 1) / 2 * Screen.height, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = HalfHeight(s.z);
            Vector3 l = new Vector3((s.x / Screen.width * 2 - 1) * h * aspect, (s.y / Screen.height * 2 - 1) * h, s.z);
            return transform.position + transform.rotation * l;
        }
    }
}
