// Stands in for the Unity engine API: simple box physics. Colliders are axis-aligned boxes; a ray never hits the box it starts in.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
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
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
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

        Vector3 Corner(Vector3 position, float side)
        {
            Vector3 scale = transform.localScale;
            return position + Vector3.Scale(center, scale) + side * new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)) / 2f;
        }

        internal bool Overlaps(Vector3 position, Collider other)
        {
            Vector3 min = Corner(position, -1f), max = Corner(position, 1f);
            Vector3 otherMin = other.Corner(other.transform.position, -1f), otherMax = other.Corner(other.transform.position, 1f);
            return Enumerable.Range(0, 3).All(axis => min[axis] < otherMax[axis] && max[axis] > otherMin[axis]);
        }

        internal bool Raycast(Ray ray, out float distance)
        {
            Vector3 min = Corner(transform.position, -1f), max = Corner(transform.position, 1f);
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float near = (min[axis] - ray.origin[axis]) / ray.direction[axis], far = (max[axis] - ray.origin[axis]) / ray.direction[axis];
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
            get => transform.position;
            set => transform.position = value;
        }

        // Moves as far as no new collider is entered, sliding along x or z where the whole step is blocked.
        public void MovePosition(Vector3 target)
        {
            Vector3 from = transform.position;
            Collider own = GetComponent<Collider>();
            foreach (Vector3 step in new[] { target, new Vector3(target.x, target.y, from.z), new Vector3(from.x, target.y, target.z) })
                if (own == null || !Physics.Colliders().Any(c => c.gameObject != gameObject && !c.isTrigger && own.Overlaps(step, c) && !own.Overlaps(from, c)))
                {
                    // The transform moves at once, unlike Unity, which applies MovePosition during
                    // the next physics step.
                    transform.position = step;
                    return;
                }
        }
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static List<Collider> Colliders() =>
            Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).ToList();

        /// <summary>
        /// The mask -1 lets every layer through, unlike Unity, whose default mask leaves out the
        /// Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, -1);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (Collider collider in Colliders())
            {
                float distance;
                // Trigger colliders are always skipped here, unlike Unity, which by default lets a
                // ray hit triggers.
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
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && (a.GetComponent<Rigidbody>() != null || b.GetComponent<Rigidbody>() != null)
                        && a.Overlaps(a.transform.position, b) && now.Add((a, b)) && !touching.Contains((a, b)))
                        foreach ((Collider self, Collider other) in new[] { (a, b), (b, a) })
                            foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                                Host.Send(behaviour, "OnTriggerEnter", other);
                }
            // Only OnTriggerEnter is ever sent, unlike Unity, which also sends OnTriggerStay and
            // OnTriggerExit.
            touching = now;
        }
    }
}
