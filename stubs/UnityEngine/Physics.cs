// Stand-in for the Unity engine: every collider is an axis-aligned box, a centre offset and a size in world units.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Vector3 min { get { return transform.position + center - size * 0.5f; } }
        internal Vector3 max { get { return transform.position + center + size * 0.5f; } }
    }

    public class BoxCollider : Collider { }

    public class CharacterController : Collider {
        public bool detectCollisions = true;
        public CollisionFlags collisionFlags;

        // Moves axis by axis, stopping against the face of a solid collider; other controllers are met but
        // don't stop it. Each collider met gets an OnControllerColliderHit once the move is done.
        public CollisionFlags Move (Vector3 motion) {
            collisionFlags = CollisionFlags.None;
            List<ControllerColliderHit> hits = new List<ControllerColliderHit> ();
            for (int axis = 0; axis < 3; axis++) {
                float step = Math.Abs (motion[axis]);
                if (step == 0) {
                    continue;
                }
                float reach = step;
                List<(Collider other, float gap)> met = new List<(Collider, float)> ();
                foreach (Collider other in enabled ? Physics.Colliders () : Enumerable.Empty<Collider> ()) {
                    if (other.gameObject == gameObject || other.isTrigger || !Physics.Overlap (this, other, axis)) {
                        continue;
                    }
                    float gap = motion[axis] > 0 ? other.min[axis] - max[axis] : min[axis] - other.max[axis];
                    if (gap >= -Physics.epsilon && gap < step) {
                        met.Add ((other, gap));
                        if (!(other is CharacterController)) {
                            reach = Math.Min (reach, Math.Max (gap, 0));
                        }
                    }
                }
                Vector3 p = transform.position;
                p[axis] += Math.Sign (motion[axis]) * reach;
                transform.position = p;
                foreach ((Collider other, float gap) in met) {
                    if (gap <= reach + Physics.epsilon) {
                        if (!(other is CharacterController)) {
                            collisionFlags |= axis != 1 ? CollisionFlags.Sides : motion.y > 0 ? CollisionFlags.Above : CollisionFlags.Below;
                        }
                        Vector3 normal = Vector3.zero;
                        normal[axis] = -Math.Sign (motion[axis]);
                        hits.Add (new ControllerColliderHit { collider = other, normal = normal });
                    }
                }
            }
            foreach (ControllerColliderHit hit in hits) {
                Engine.Send (gameObject, "OnControllerColliderHit", hit);
            }
            return collisionFlags;
        }
    }

    public class ControllerColliderHit {
        public Collider collider;
        public Vector3 normal;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class Rigidbody : Component {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
    }

    public struct ContactPoint {
        public Vector3 normal;
    }

    public class Collision {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public struct RaycastHit {
        public Collider collider;
        public float distance;
    }

    public static class Physics {
        public static Vector3 gravity = new Vector3 (0, -9.81f, 0);
        internal const float epsilon = 1e-4f;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();
        static HashSet<(Collider, Collider)> inside = new HashSet<(Collider, Collider)> ();

        internal static void Reset () {
            touching.Clear ();
            inside.Clear ();
        }

        // Enabled colliders of active objects made before this frame; a controller that doesn't detect
        // collisions is met by nothing.
        internal static IEnumerable<Collider> Colliders () {
            foreach (GameObject go in Engine.objects) {
                foreach (Component c in go.components) {
                    if (c is Collider col && col.enabled && go.activeInHierarchy && go.born < Time.frameCount
                        && !(col is CharacterController cc && !cc.detectCollisions)) {
                        yield return col;
                    }
                }
            }
        }

        // Whether two boxes overlap on every axis but the one skipped (-1 skips none).
        internal static bool Overlap (Collider a, Collider b, int skip) {
            for (int i = 0; i < 3; i++) {
                if (i != skip && (a.min[i] >= b.max[i] - epsilon || a.max[i] <= b.min[i] + epsilon)) {
                    return false;
                }
            }
            return true;
        }

        // The nearest collider that the ray enters within the distance; one that holds the origin is not hit.
        public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (Collider c in Colliders ()) {
                float enter = float.MinValue, exit = float.MaxValue;
                for (int i = 0; i < 3; i++) {
                    if (direction[i] != 0) {
                        float t1 = (c.min[i] - origin[i]) / direction[i], t2 = (c.max[i] - origin[i]) / direction[i];
                        enter = Math.Max (enter, Math.Min (t1, t2));
                        exit = Math.Min (exit, Math.Max (t1, t2));
                    } else if (origin[i] < c.min[i] || origin[i] > c.max[i]) {
                        exit = float.MinValue;
                    }
                }
                if (enter >= -epsilon && enter <= exit && enter <= maxDistance && enter < hitInfo.distance) {
                    hitInfo = new RaycastHit { collider = c, distance = enter };
                }
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast (Vector3 origin, Vector3 direction, float maxDistance) {
            return Raycast (origin, direction, out RaycastHit hitInfo, maxDistance);
        }

        public static Collider[] OverlapSphere (Vector3 position, float radius) {
            return Colliders ().Where (c => {
                Vector3 nearest = position;
                for (int i = 0; i < 3; i++) {
                    nearest[i] = Math.Clamp (position[i], c.min[i], c.max[i]);
                }
                return (nearest - position).magnitude <= radius;
            }).ToArray ();
        }

        // Moves the bodies, then sends the collision and trigger messages of the pairs that began or ended.
        internal static void Simulate () {
            List<Collider> all = Colliders ().ToList ();
            HashSet<(Collider, Collider)> nowTouching = new HashSet<(Collider, Collider)> ();
            HashSet<(Collider, Collider)> nowInside = new HashSet<(Collider, Collider)> ();
            foreach (Collider c in all) {
                Rigidbody body = c.GetComponent<Rigidbody> ();
                if (body == null && !(c is CharacterController)) {
                    continue;
                }
                bool falling = body != null && body.useGravity && !body.isKinematic;
                if (body != null && !body.isKinematic) {
                    body.velocity += falling ? gravity * Time.deltaTime : Vector3.zero;
                    c.transform.position += body.velocity * Time.deltaTime;
                }
                foreach (Collider other in all) {
                    if (other.gameObject == c.gameObject || !Overlap (c, other, -1)) {
                        continue;
                    }
                    if (c.isTrigger != other.isTrigger) {
                        nowInside.Add ((c, other));
                        nowInside.Add ((other, c));
                    } else if (!c.isTrigger && body != null) {
                        if (falling && body.velocity.y < 0) {
                            c.transform.position += new Vector3 (0, other.max.y - c.min.y, 0);
                            body.velocity = Vector3.zero;
                        }
                        nowTouching.Add ((c, other));
                        nowTouching.Add ((other, c));
                    }
                }
            }
            foreach ((Collider a, Collider b) in nowTouching.Except (touching).ToList ()) {
                Engine.Send (a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject, contacts = new[] { new ContactPoint { normal = Normal (a, b) } } });
            }
            foreach ((Collider a, Collider b) in nowInside.Except (inside).ToList ()) {
                Engine.Send (a.gameObject, "OnTriggerEnter", b);
            }
            foreach ((Collider a, Collider b) in inside.Except (nowInside).ToList ()) {
                if (all.Contains (a) && all.Contains (b)) {
                    Engine.Send (a.gameObject, "OnTriggerExit", b);
                }
            }
            touching = nowTouching;
            inside = nowInside;
        }

        // The normal of b's face nearest to a, pointing toward a.
        static Vector3 Normal (Collider a, Collider b) {
            int axis = 0;
            float least = float.MaxValue;
            for (int i = 0; i < 3; i++) {
                float depth = Math.Min (a.max[i] - b.min[i], b.max[i] - a.min[i]);
                if (depth < least) {
                    least = depth;
                    axis = i;
                }
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = a.min[axis] + a.max[axis] > b.min[axis] + b.max[axis] ? 1 : -1;
            return normal;
        }
    }
}
