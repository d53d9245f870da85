// Stand-in for the Unity engine's physics queries: box, sphere and mesh colliders, tested by rays
// as axis-aligned boxes and spheres.
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// Always the collider's own transform here; Unity gives the transform of the attached
        /// Rigidbody when there is one.
        /// </summary>
        public Transform transform => collider.transform;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center;

        internal Vector3 WorldCenter => transform.TransformPoint(center);

        /// <summary>The distance and face normal where the ray enters, if it does within maxDistance.</summary>
        internal abstract bool Cast(Ray ray, float maxDistance, out float distance, out Vector3 normal);

        /// <summary>Casts against a box of the given local size about the centre, scaled as its object is.</summary>
        protected bool CastBox(Ray ray, Vector3 size, float maxDistance, out float distance, out Vector3 normal)
        {
            Vector3 s = transform.lossyScale, centre = WorldCenter;
            var half = new Vector3(Mathf.Abs(s.x * size.x), Mathf.Abs(s.y * size.y), Mathf.Abs(s.z * size.z)) / 2;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            distance = 0;
            normal = Vector3.zero;
            for (int k = 0; k < 3; k++)
            {
                // The box is taken as aligned with the world axes, so the object's rotation is
                // ignored, unlike Unity, which casts against the rotated box.
                float o = ray.origin[k], d = ray.direction[k], lo = centre[k] - half[k], hi = centre[k] + half[k];
                if (Mathf.Abs(d) < 1e-7f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; axis = k; }
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            if (near < 0 || near > maxDistance) return false;
            distance = near;
            normal[axis] = -Mathf.Sign(ray.direction[axis]);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override bool Cast(Ray ray, float maxDistance, out float distance, out Vector3 normal) =>
            CastBox(ray, size, maxDistance, out distance, out normal);
    }

    /// <summary>Tested as a box of its object's scale.</summary>
    public class MeshCollider : Collider
    {
        internal override bool Cast(Ray ray, float maxDistance, out float distance, out Vector3 normal) =>
            CastBox(ray, Vector3.one, maxDistance, out distance, out normal);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override bool Cast(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            Vector3 s = transform.lossyScale, c = WorldCenter, oc = ray.origin - c;
            float r = radius * System.Math.Max(Mathf.Abs(s.x), System.Math.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            float b = Vector3.Dot(oc, ray.direction), q = Vector3.Dot(oc, oc) - r * r, disc = b * b - q;
            distance = -b - System.MathF.Sqrt(System.Math.Max(disc, 0));
            normal = (ray.origin + ray.direction * distance - c).normalized;
            return q > 0 && disc >= 0 && distance >= 0 && distance <= maxDistance;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        /// <summary>The nearest enabled collider on an active object of the mask's layers; none that holds the origin.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var ray = new Ray(origin, direction);
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var c in Engine.colliders)
            {
                if (c.destroyed || !c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.gameObject.activeInHierarchy) continue;
                if (c.Cast(ray, maxDistance, out float d, out Vector3 n) && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * d, normal = n, distance = d, collider = c };
                }
            }
            return hitInfo.collider is not null;
        }
    }
}
