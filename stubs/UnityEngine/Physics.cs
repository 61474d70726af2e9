// A plain stand-in for the Unity engine's physics: axis-aligned box colliders, rays, gravity, landing and contacts.
namespace UnityEngine
{
    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 size = new(1, 1, 1);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        internal HashSet<Collider> contacts = new();

        // Unity's default ForceMode.Force over one fixed step of 0.02 s, on a mass of 1.
        public void AddForce(Vector3 force) => velocity += force * 0.02f;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = new(System.Numerics.Vector3.Normalize(direction.N));
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new(0, -9.81f, 0);

        static List<T> All<T>() => Host.Scene.Select(g => g.GetComponent<T>()).Where(c => c != null).ToList();

        // Every object is on the Default layer, bit 0 of the mask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5)
        {
            hitInfo = default;
            if ((layerMask & 1) == 0)
                return false;
            foreach (var box in All<BoxCollider>())
            {
                float distance = Enter(ray, box);
                if (distance > 0 && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hitInfo.collider = box;
                }
            }
            return hitInfo.collider != null;
        }

        // How far along the ray it enters the box; not above 0 when it starts inside the box or misses it.
        static float Enter(Ray ray, BoxCollider box)
        {
            var low = box.transform.position.N - box.size.N / 2 - ray.origin.N;
            var high = low + box.size.N;
            var d = ray.direction.N;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (low[i] > 0 || high[i] < 0)
                        return -1;
                    continue;
                }
                near = Math.Max(near, Math.Min(low[i] / d[i], high[i] / d[i]));
                far = Math.Min(far, Math.Max(low[i] / d[i], high[i] / d[i]));
            }
            return near <= far ? near : -1;
        }

        internal static void Step(float deltaTime)
        {
            var boxes = All<BoxCollider>();
            foreach (var body in All<Rigidbody>())
            {
                var t = body.transform;
                var half = (body.GetComponent<BoxCollider>()?.size ?? Vector3.zero).N / 2;
                body.velocity += gravity * deltaTime;
                t.position += body.velocity * deltaTime;
                var touching = new HashSet<Collider>();
                foreach (var box in boxes.Where(b => b.gameObject != body.gameObject))
                {
                    var gap = System.Numerics.Vector3.Abs(t.position.N - box.transform.position.N);
                    var reach = box.size.N / 2;
                    float top = box.transform.position.y + reach.Y;
                    // Only landing is resolved: the body is set on the top when its centre is over
                    // the box's x-z extent and its bottom has sunk past the top; Unity also pushes
                    // bodies out sideways, which here only counts as contact.
                    if (gap.X <= reach.X && gap.Z <= reach.Z && t.position.y > top && t.position.y - half.Y <= top)
                    {
                        t.position = new(t.position.x, top + half.Y, t.position.z);
                        body.velocity = new(0, Math.Max(body.velocity.y, 0), 0);
                        touching.Add(box);
                    }
                    else if (gap.X < reach.X + half.X && gap.Y < reach.Y + half.Y && gap.Z < reach.Z + half.Z)
                        touching.Add(box);
                }
                // Unity also sends OnCollisionEnter to the other object; here only the body's own
                // scripts get it, once for each box newly touched.
                foreach (var box in touching.Except(body.contacts).ToList())
                    foreach (var script in body.gameObject.components.OfType<MonoBehaviour>())
                        script.Call("OnCollisionEnter", new Collision { gameObject = box.gameObject });
                body.contacts = touching;
            }
        }
    }
}
