// Stand-in for the Unity engine: meshes and plain physics (no gravity, no collision response),
// rays against mesh and box colliders, and trigger overlaps by bounds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct Bounds
    {
        public Vector3 min, max;

        public bool Intersects(Bounds o)
        {
            return min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
        }

        internal static Bounds Around(IEnumerable<Vector3> points)
        {
            Bounds b = new Bounds { min = Vector3.one * Mathf.Infinity, max = Vector3.one * -Mathf.Infinity };
            foreach (Vector3 p in points)
            {
                b.min = new Vector3(Mathf.Min(b.min.x, p.x), Mathf.Min(b.min.y, p.y), Mathf.Min(b.min.z, p.z));
                b.max = new Vector3(Mathf.Max(b.max.x, p.x), Mathf.Max(b.max.y, p.y), Mathf.Max(b.max.z, p.z));
            }
            return b;
        }

        internal IEnumerable<Vector3> Corners()
        {
            for (int i = 0; i < 8; i++)
                yield return new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
        }
    }

    public class Mesh : Object
    {
        Vector3[] meshVertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector3[] normals = new Vector3[0];
        /// <summary>
        /// Bounds change here only through RecalculateBounds, whereas Unity also recalculates them
        /// when triangles are assigned; MeshCollider tests rays and overlaps against this field
        /// first.
        /// </summary>
        public Bounds bounds;

        /// <summary>As in Unity, reading gives a copy.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])meshVertices.Clone(); }
            set { meshVertices = (Vector3[])value.Clone(); }
        }

        internal Vector3 Vertex(int i) { return meshVertices[triangles[i]]; }

        public void RecalculateNormals()
        {
            normals = new Vector3[meshVertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 n = Vector3.Cross(Vertex(i + 1) - Vertex(i), Vertex(i + 2) - Vertex(i));
                for (int k = 0; k < 3; k++) normals[triangles[i + k]] += n;
            }
            for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
        }

        public void RecalculateBounds() { bounds = Bounds.Around(meshVertices); }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component { }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity += force / mass * (mode == ForceMode.Force ? Time.deltaTime : 1);
        }

        /// <summary>The turn uses a unit inertia per unit of mass.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 point, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            angularVelocity += Vector3.Cross(point - position, force) / mass * (mode == ForceMode.Force ? Time.deltaTime : 1);
        }

        internal void Step(float dt)
        {
            position += velocity * dt;
            float turn = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (turn > 0) transform.rotation = Quaternion.AngleAxis(turn, angularVelocity) * transform.rotation;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal abstract Bounds LocalBounds { get; }

        public Bounds bounds { get { return Bounds.Around(LocalBounds.Corners().Select(transform.TransformPoint)); } }

        /// <summary>Distance along the ray to the nearest face and that face's local normal.</summary>
        internal abstract bool Cast(Vector3 origin, Vector3 direction, out float distance, out Vector3 localNormal);

        /// <summary>Where the ray enters and leaves the box, and the face it enters by.</summary>
        internal static bool Slab(Bounds b, Vector3 origin, Vector3 direction, out float near, out float far, out Vector3 normal)
        {
            near = -Mathf.Infinity;
            far = Mathf.Infinity;
            normal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Axis(origin, axis), d = Axis(direction, axis), lo = Axis(b.min, axis), hi = Axis(b.max, axis);
                if (Mathf.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > near)
                {
                    near = t1;
                    normal = Vector3.zero;
                    if (axis == 0) normal.x = -Mathf.Sign(d);
                    if (axis == 1) normal.y = -Mathf.Sign(d);
                    if (axis == 2) normal.z = -Mathf.Sign(d);
                }
                far = Mathf.Min(far, t2);
            }
            return near <= far;
        }

        static float Axis(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        internal override Bounds LocalBounds { get { return new Bounds { min = center - size / 2, max = center + size / 2 }; } }

        internal override bool Cast(Vector3 origin, Vector3 direction, out float distance, out Vector3 localNormal)
        {
            float far;
            return Slab(LocalBounds, origin, direction, out distance, out far, out localNormal) && distance >= 0;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override Bounds LocalBounds { get { return sharedMesh == null ? new Bounds() : sharedMesh.bounds; } }

        internal override bool Cast(Vector3 origin, Vector3 direction, out float distance, out Vector3 localNormal)
        {
            distance = Mathf.Infinity;
            localNormal = Vector3.zero;
            float near, far;
            Vector3 face;
            if (sharedMesh == null || !Slab(sharedMesh.bounds, origin, direction, out near, out far, out face) || far < 0) return false;
            int[] tris = sharedMesh.triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                // Moller-Trumbore, both faces.
                Vector3 a = sharedMesh.Vertex(i), e1 = sharedMesh.Vertex(i + 1) - a, e2 = sharedMesh.Vertex(i + 2) - a;
                Vector3 p = Vector3.Cross(direction, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-12f) continue;
                Vector3 s = origin - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float v = Vector3.Dot(direction, q) / det;
                if (v < 0 || u + v > 1) continue;
                float t = Vector3.Dot(e2, q) / det;
                // Back faces count as hits here, unlike Unity, whose mesh raycasts skip back faces
                // unless queriesHitBackfaces is on; the normal from the winding then points away
                // from the ray.
                if (t >= 0 && t < distance)
                {
                    distance = t;
                    localNormal = Vector3.Cross(e1, e2);
                }
            }
            return distance < Mathf.Infinity;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        internal static IEnumerable<Collider> Colliders()
        {
            return EngineLoop.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hit = new RaycastHit();
            direction = direction.normalized;
            hit.distance = maxDistance;
            foreach (Collider c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                // The ray is taken into the collider's space; its parameter stays the world distance.
                Transform t = c.transform;
                Vector3 localOrigin = t.InverseTransformPoint(origin);
                Vector3 localDirection = t.InverseTransformPoint(origin + direction) - localOrigin;
                float distance;
                Vector3 localNormal;
                if (c.Cast(localOrigin, localDirection, out distance, out localNormal) && distance <= hit.distance)
                {
                    hit.collider = c;
                    hit.distance = distance;
                    hit.point = origin + direction * distance;
                    hit.normal = t.TransformNormal(localNormal).normalized;
                }
            }
            return hit.collider != null;
        }

        /// <summary>Sends OnTriggerStay to the behaviours of each trigger whose bounds overlap another collider's.</summary>
        internal static void Triggers()
        {
            // Overlap is by world bounding boxes, no Rigidbody is needed, and only the trigger's
            // own behaviours get the message. Unity uses the collider shapes, needs a Rigidbody on
            // one side, sends to both objects and also sends OnTriggerEnter and OnTriggerExit.
            List<KeyValuePair<Collider, Bounds>> all = Colliders().Select(c => new KeyValuePair<Collider, Bounds>(c, c.bounds)).ToList();
            foreach (KeyValuePair<Collider, Bounds> trigger in all.Where(c => c.Key.isTrigger))
                foreach (Collider other in all.Where(c => c.Key != trigger.Key && c.Value.Intersects(trigger.Value)).Select(c => c.Key))
                    foreach (MonoBehaviour m in trigger.Key.gameObject.components.OfType<MonoBehaviour>().ToList())
                        EngineLoop.Send(m, "OnTriggerStay", other);
        }
    }
}
