// Stand-in for Unity's physics (colliders as plain boxes, raycasts, contacts, NavMeshAgent): plain .NET, not Unity's code.
using System;
using System.Linq;

namespace UnityEngine
{
    internal struct Box
    {
        public Vector3 min, max;
        public bool Overlaps(Box o) => min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        internal virtual Vector3 Center => Vector3.zero;
        internal virtual Vector3 Size => Vector3.one;

        Vector3 WorldCenter => transform.position + transform.rotation * Center;

        // The box turned with its object, as the axis-aligned box around it.
        internal Box Bounds()
        {
            Quaternion r = transform.rotation;
            Vector3 h = Size / 2, ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
            var e = new Vector3(
                Math.Abs(ax.x) * h.x + Math.Abs(ay.x) * h.y + Math.Abs(az.x) * h.z,
                Math.Abs(ax.y) * h.x + Math.Abs(ay.y) * h.y + Math.Abs(az.y) * h.z,
                Math.Abs(ax.z) * h.x + Math.Abs(ay.z) * h.y + Math.Abs(az.z) * h.z);
            return new Box { min = WorldCenter - e, max = WorldCenter + e };
        }

        Vector3 ToLocal(Vector3 p) => Quaternion.Inverse(transform.rotation) * (p - WorldCenter);

        // Distance along the ray to where it enters the box; a ray that starts inside misses it.
        internal bool Enter(Vector3 origin, Vector3 direction, out float distance)
        {
            Vector3 o = ToLocal(origin), d = Quaternion.Inverse(transform.rotation) * direction, h = Size / 2;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z, hi = i == 0 ? h.x : i == 1 ? h.y : h.z;
                if (Math.Abs(di) < 1e-9f) { if (oi < -hi || oi > hi) { distance = 0; return false; } continue; }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near >= 0 && near <= far;
        }

        internal float DistanceTo(Vector3 p)
        {
            Vector3 o = ToLocal(p), h = Size / 2;
            var inside = new Vector3(Math.Clamp(o.x, -h.x, h.x), Math.Clamp(o.y, -h.y, h.y), Math.Clamp(o.z, -h.z, h.z));
            return Vector3.Distance(o, inside);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center => center;
        internal override Vector3 Size => size;
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 center = Vector3.zero;
        internal override Vector3 Center => center;
        internal override Vector3 Size => new Vector3(radius * 2, height, radius * 2);

        // Nothing blocks movement here.
        public void Move(Vector3 motion) => transform.position += motion;
    }

    /// <summary>Walks straight to its destination at its speed, facing the way it goes.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3? target;

        public Vector3 destination
        {
            get => target ?? transform.position;
            set => target = value;
        }

        internal void Walk(float deltaTime)
        {
            if (target == null) return;
            Vector3 way = target.Value - transform.position;
            float step = speed * deltaTime;
            // Within one step the agent lands exactly on the destination, and it never speeds up
            // or slows down; Unity's agent accelerates and brakes by its acceleration setting.
            if (way.magnitude <= step) { transform.position = target.Value; return; }
            var flat = new Vector3(way.x, 0, way.z);
            // The turn is instant here, whereas Unity's agent turns at its angularSpeed.
            if (flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.Euler(0, (float)(Math.Atan2(flat.x, flat.z) * 180 / Math.PI), 0);
            transform.position += way.normalized * step;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public class Collision
    {
        public Collision(Collider other) { collider = other; }
        public Collider collider { get; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            direction = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Engine.Live<Collider>().Where(c => c.enabled))
            {
                if (c.Enter(origin, direction, out float d) && d <= best)
                {
                    best = d;
                    found = true;
                    hitInfo = new RaycastHit { point = origin + direction * d, distance = d, collider = c };
                }
            }
            return found;
        }

        /// <summary>The colliders that touch the sphere, nearest first.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Engine.Live<Collider>().Where(c => c.enabled && c.DistanceTo(position) <= radius)
                .OrderBy(c => c.DistanceTo(position)).ToArray();
    }
}
