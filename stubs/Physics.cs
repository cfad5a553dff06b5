// A plain stand-in for Unity (UnityEngine's physics), written for this project from the scripts'
// calls. Every collider is a world-space box; casts, character controller moves and the trigger
// and collision messages work on those boxes. Rigid bodies keep their state but are not simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // The box in the collider's own space.
        internal virtual Bounds LocalBox()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox();
                Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.rigidbody != null)
                        return t.rigidbody;
                return null;
            }
        }

        internal bool Active()
        {
            return !destroyed && enabled && gameObject.activeInHierarchy && !gameObject.isPrefab;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBox()
        {
            return new Bounds(center, size);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override Bounds LocalBox()
        {
            return sharedMesh == null ? base.LocalBox() : sharedMesh.bounds;
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public bool isGrounded;
        public CollisionFlags collisionFlags;

        internal override Bounds LocalBox()
        {
            return new Bounds(center, new Vector3(radius * 2f, height, radius * 2f));
        }

        // Moves along each axis in turn until a solid collider outside its own hierarchy, anywhere
        // along the step, blocks it.
        public CollisionFlags Move(Vector3 motion)
        {
            collisionFlags = CollisionFlags.None;
            if (!enabled)
            {
                transform.position += motion;
                return collisionFlags;
            }
            // This Move sends no OnControllerColliderHit, while Unity's Move sends it to the
            // controller's object for each collider it touches.
            List<Collider> colliders = Physics.Colliders();
            foreach (int axis in new[] { 0, 2, 1 })
            {
                float step = motion[axis];
                if (step == 0f)
                    continue;
                Bounds box = bounds;
                Vector3 shift = Vector3.zero;
                shift[axis] = step;
                Bounds moved = box;
                moved.Encapsulate(box.min + shift);
                moved.Encapsulate(box.max + shift);
                float allowed = step;
                foreach (Collider other in colliders)
                {
                    if (!Blocks(other))
                        continue;
                    Bounds b = other.bounds;
                    if (!Physics.Overlap(moved, b) || Physics.Overlap(box, b))
                        continue;
                    float room = step > 0f ? b.min[axis] - box.max[axis] : b.max[axis] - box.min[axis];
                    if (Mathf.Abs(room) < Mathf.Abs(allowed))
                        allowed = step > 0f ? Mathf.Max(room, 0f) : Mathf.Min(room, 0f);
                    collisionFlags |= axis != 1 ? CollisionFlags.Sides : step < 0f ? CollisionFlags.Below : CollisionFlags.Above;
                }
                shift[axis] = allowed;
                transform.position += shift;
            }
            // As in Unity, a sideways move ends in a step down of the step offset (0.3), which
            // finds the ground.
            Bounds now = bounds, down = new Bounds(now.center - Vector3.up * 0.3f, now.size);
            if (motion.y <= 0f && (motion.x != 0f || motion.z != 0f))
                foreach (Collider other in colliders)
                    if (Blocks(other) && Physics.Overlap(down, other.bounds) && !Physics.Overlap(now, other.bounds))
                        collisionFlags |= CollisionFlags.Below;
            isGrounded = (collisionFlags & CollisionFlags.Below) != 0;
            return collisionFlags;
        }

        private bool Blocks(Collider other)
        {
            return !other.isTrigger && other != this && !other.transform.IsChildOf(transform) && !Physics.Ignored(this, other);
        }
    }

    public class Rigidbody : Component
    {
        private bool sleeping;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public float sleepVelocity = 0.14f;
        public float sleepAngularVelocity = 0.14f;
        public Vector3 velocity;

        public bool IsSleeping() { return sleeping; }
        public void Sleep() { sleeping = true; velocity = Vector3.zero; }
        public void WakeUp() { sleeping = false; }

        // Sets the velocity that one physics step (0.02 s) of the force would give, falling off
        // with distance from the centre of the blast.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            float falloff = Mathf.Clamp01(1f - away.magnitude / explosionRadius);
            WakeUp();
            // This replaces any earlier velocity instead of adding to it as Unity does. A body
            // beyond the radius ends with zero velocity, and so does any off-centre body when the
            // radius is 0. Unity leaves a body outside the radius alone, and with a radius of 0 it
            // applies full force at any distance.
            velocity = away.normalized * explosionForce * falloff / mass * 0.02f;
        }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
    }

    public class FixedJoint : Joint
    {
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider thisCollider;
        public Collider otherCollider;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public Vector3 relativeVelocity;
    }

    public static class LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        // A name it does not know gives -1, which as a mask is every layer.
        public static int NameToLayer(string layerName)
        {
            // Only these six names are known, so a layer the project names itself gives -1 here,
            // where Unity gives its index.
            int layer = Array.IndexOf(names, layerName);
            return layerName == "" ? -1 : layer;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        private static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        private static readonly Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

        internal static void Reset()
        {
            ignored.Clear();
            touching.Clear();
        }

        internal static List<Collider> Colliders()
        {
            List<Collider> all = new List<Collider>();
            foreach (GameObject go in Host.SceneObjects())
                foreach (Collider c in go.GetComponents<Collider>())
                    if (c.Active())
                        all.Add(c);
            return all;
        }

        internal static bool Overlap(Bounds a, Bounds b)
        {
            const float skin = 1e-4f;
            for (int i = 0; i < 3; i++)
                if (a.min[i] >= b.max[i] - skin || a.max[i] <= b.min[i] + skin)
                    return false;
            return true;
        }

        internal static bool Ignored(Collider a, Collider b)
        {
            return ignored.Contains((a, b)) || ignored.Contains((b, a));
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore)
                ignored.Add((collider1, collider2));
            else
                ignored.Remove((collider1, collider2));
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, Vector3.zero, ray.direction, maxDistance, layerMask, out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, Vector3.one * radius, ray.direction, maxDistance, layerMask, out hitInfo);
        }

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            Vector3 half = Vector3.Max(point1, point2) - (point1 + point2) * 0.5f + Vector3.one * radius;
            return Cast((point1 + point2) * 0.5f, half, direction.normalized, maxDistance, layerMask, out hitInfo);
        }

        // Sweeps a box of the given half size along the ray: the nearest enabled, solid collider on
        // a layer in the mask, never one that the cast starts inside.
        private static bool Cast(Vector3 origin, Vector3 half, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.PositiveInfinity;
            foreach (Collider c in Colliders())
            {
                if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                Bounds box = c.bounds;
                box.Expand(half * 2f);
                float enter;
                if (box.Contains(origin) || !box.IntersectRay(new Ray(origin, direction), out enter))
                    continue;
                if (enter <= maxDistance && enter < nearest)
                {
                    nearest = enter;
                    hitInfo.collider = c;
                    hitInfo.distance = enter;
                    hitInfo.point = origin + direction * enter;
                    // The normal is always the reverse of the cast direction, and the point is
                    // where the swept centre stops, not the surface point Unity reports.
                    hitInfo.normal = -direction;
                }
            }
            return hitInfo.collider != null;
        }

        // Each frame: overlapping boxes send the trigger and collision messages to both objects,
        // when one of the two carries a Rigidbody or a CharacterController.
        internal static void Simulate()
        {
            List<Collider> all = Colliders();
            Dictionary<(Collider, Collider), bool> now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.transform.root == b.transform.root || Ignored(a, b) || !(Moves(a) || Moves(b)))
                        continue;
                    if (Overlap(a.bounds, b.bounds))
                        now[(a, b)] = a.isTrigger || b.isTrigger;
                }
            }
            foreach (KeyValuePair<(Collider, Collider), bool> pair in now)
            {
                bool before = touching.ContainsKey(pair.Key);
                Collider a = pair.Key.Item1, b = pair.Key.Item2;
                if (pair.Value)
                {
                    string message = before ? "OnTriggerStay" : "OnTriggerEnter";
                    Host.Send(a.gameObject, message, new object[] { b });
                    Host.Send(b.gameObject, message, new object[] { a });
                }
                else
                {
                    string message = before ? "OnCollisionStay" : "OnCollisionEnter";
                    Host.Send(a.gameObject, message, new object[] { Contact(a, b) });
                    Host.Send(b.gameObject, message, new object[] { Contact(b, a) });
                }
            }
            // Only trigger pairs get an exit message: a solid pair that stops overlapping sends no
            // OnCollisionExit, which Unity does send.
            foreach (KeyValuePair<(Collider, Collider), bool> pair in touching)
            {
                Collider a = pair.Key.Item1, b = pair.Key.Item2;
                if (pair.Value && !now.ContainsKey(pair.Key) && !a.destroyed && !b.destroyed)
                {
                    Host.Send(a.gameObject, "OnTriggerExit", new object[] { b });
                    Host.Send(b.gameObject, "OnTriggerExit", new object[] { a });
                }
            }
            touching.Clear();
            foreach (KeyValuePair<(Collider, Collider), bool> pair in now)
                touching[pair.Key] = pair.Value;
        }

        private static bool Moves(Collider c)
        {
            return c is CharacterController || c.attachedRigidbody != null;
        }

        private static Collision Contact(Collider self, Collider other)
        {
            Bounds a = self.bounds, b = other.bounds;
            Vector3 point = (Vector3.Max(a.min, b.min) + Vector3.Min(a.max, b.max)) * 0.5f;
            ContactPoint contact = new ContactPoint { point = point, normal = (a.center - b.center).normalized, thisCollider = self, otherCollider = other };
            Rigidbody body = other.attachedRigidbody;
            // relativeVelocity is only the other body's velocity, whereas Unity's is the
            // difference between the two bodies' velocities.
            return new Collision { collider = other, contacts = new[] { contact }, relativeVelocity = body == null ? Vector3.zero : body.velocity };
        }
    }
}
