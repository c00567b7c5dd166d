// Stands in for the Unity engine API: simple box physics. Colliders are axis-aligned boxes; a ray never hits the box it starts in.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public class Collider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public bool isTrigger;

        void Bounds(Vector3 position, out Vector3 min, out Vector3 max)
        {
            Vector3 scale = transform.localScale;
            Vector3 half = new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)) / 2f;
            Vector3 middle = position + Vector3.Scale(center, scale);
            min = middle - half;
            max = middle + half;
        }

        internal bool Overlaps(Vector3 position, Collider other)
        {
            Vector3 min, max, otherMin, otherMax;
            Bounds(position, out min, out max);
            other.Bounds(other.transform.position, out otherMin, out otherMax);
            for (int axis = 0; axis < 3; axis++)
                if (min[axis] >= otherMax[axis] || max[axis] <= otherMin[axis])
                    return false;
            return true;
        }

        internal bool Raycast(Ray ray, out float distance)
        {
            Vector3 min, max;
            Bounds(transform.position, out min, out max);
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = ray.origin[axis], direction = ray.direction[axis];
                if (Mathf.Abs(direction) < 1E-09f)
                {
                    if (origin < min[axis] || origin > max[axis])
                        exit = float.NegativeInfinity;
                    continue;
                }
                float near = (min[axis] - origin) / direction, far = (max[axis] - origin) / direction;
                enter = Mathf.Max(enter, System.Math.Min(near, far));
                exit = System.Math.Min(exit, Mathf.Max(near, far));
            }
            distance = enter;
            return enter <= exit && enter >= 0f;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        // Moves as far as no new collider is entered, sliding along x or z where the whole step is blocked.
        public void MovePosition(Vector3 target)
        {
            Vector3 from = transform.position;
            foreach (Vector3 step in new[] { target, new Vector3(target.x, target.y, from.z), new Vector3(from.x, target.y, target.z) })
                if (!Blocked(from, step))
                {
                    transform.position = step;
                    return;
                }
        }

        bool Blocked(Vector3 from, Vector3 to)
        {
            Collider own = GetComponent<Collider>();
            if (own == null)
                return false;
            foreach (Collider other in Physics.Colliders())
                if (other.gameObject != gameObject && !other.isTrigger && own.Overlaps(to, other) && !own.Overlaps(from, other))
                    return true;
            return false;
        }
    }

    public static class Physics
    {
        internal static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        internal static List<Collider> Colliders()
        {
            List<Collider> colliders = new List<Collider>();
            foreach (GameObject gameObject in Host.objects)
                if (gameObject.activeInHierarchy)
                    foreach (Component component in gameObject.components)
                        if (component is Collider)
                            colliders.Add((Collider)component);
            return colliders;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, -1);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (Collider collider in Colliders())
            {
                float distance;
                if (!collider.isTrigger && (layerMask & 1 << collider.gameObject.layer) != 0 && collider.Raycast(ray, out distance)
                    && distance <= maxDistance && distance < hitInfo.distance)
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, distance = distance, collider = collider };
            }
            return hitInfo.collider != null;
        }

        // OnTriggerEnter goes to both objects when a trigger starts to overlap a collider and one of the two has a Rigidbody.
        internal static void CheckTriggers()
        {
            List<Collider> colliders = Colliders();
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && (a.GetComponent<Rigidbody>() != null || b.GetComponent<Rigidbody>() != null)
                        && a.Overlaps(a.transform.position, b))
                    {
                        KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
                        now.Add(pair);
                        if (!touching.Contains(pair))
                        {
                            foreach (Component component in a.gameObject.components.ToArray())
                                if (component is MonoBehaviour)
                                    Host.Send(component, "OnTriggerEnter", b);
                            foreach (Component component in b.gameObject.components.ToArray())
                                if (component is MonoBehaviour)
                                    Host.Send(component, "OnTriggerEnter", a);
                        }
                    }
                }
            touching = now;
        }
    }
}
