// A plain stand-in for the Unity engine's physics: rigid bodies moved each step under gravity above
// a ground plane at y = 0, sphere colliders with their trigger and collision contacts, sphere casts.
using System.Collections.Generic;

namespace UnityEngine {
    public enum ForceMode {
        Force,
        Impulse
    }

    public class Rigidbody : Component {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag = 0f;
        private Vector3 m_force;

        /// <summary>A force acts over the next step; an impulse changes the velocity at once.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
            if (mode == ForceMode.Impulse)
                velocity += force / mass;
            else
                m_force += force;
        }

        internal void Move() {
            velocity += (m_force / mass + Physics.gravity) * Time.deltaTime;
            velocity = velocity * Mathf.Clamp(1f - drag * Time.deltaTime, 0f, 1f);
            m_force = Vector3.zero;
            transform.position += velocity * Time.deltaTime;
            float bottom = GetComponent<Collider>()?.radius ?? 0f;
            if (transform.position.y < bottom) {
                transform.position.y = bottom;
                velocity.y = Mathf.Clamp(velocity.y, 0f, float.MaxValue);
            }
        }
    }

    /// <summary>A sphere around the object's position.</summary>
    public class Collider : Component {
        public float radius = 0.5f;
        public bool isTrigger;
    }

    public class Collision {
        /// <summary>The object that was hit.</summary>
        public GameObject gameObject;
    }

    public struct RaycastHit {
        public float distance;
    }

    public static class Physics {
        public static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        /// <summary>Share of the speed at which two solid bodies meet that they part with.</summary>
        private const float Bounce = 0.5f;
        internal static readonly HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        /// <summary>The nearest solid collider that a sphere moved from origin along direction meets,
        /// leaving out those it starts inside.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
            hitInfo = new RaycastHit { distance = maxDistance };
            bool found = false;
            foreach (Collider c in Engine.Live<Collider>()) {
                float reach = radius + c.radius;
                Vector3 away = origin - c.transform.position;
                float along = Vector3.Dot(away, direction);
                float beyond = away.sqrMagnitude - reach * reach;
                // Triggers are skipped here, whereas Unity's cast also hits trigger colliders
                // under its default query settings.
                if (c.isTrigger || beyond <= 0f || along * along < beyond)
                    continue;
                float distance = -along - System.MathF.Sqrt(along * along - beyond);
                if (distance >= 0f && distance <= hitInfo.distance) {
                    hitInfo.distance = distance;
                    found = true;
                }
            }
            return found;
        }

        internal static void Step() {
            foreach (Rigidbody body in Engine.Live<Rigidbody>())
                body.Move();

            List<Collider> colliders = Engine.Live<Collider>();
            var touching = new HashSet<(Collider, Collider)>();
            var contacts = new List<(string, GameObject, object)>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider a = colliders[i], b = colliders[j];
                    Vector3 apart = b.transform.position - a.transform.position;
                    float overlap = a.radius + b.radius - apart.magnitude;
                    if (overlap <= 0f)
                        continue;
                    touching.Add((a, b));
                    bool started = !s_touching.Contains((a, b));
                    // Only Enter messages are sent, and they are sent even when neither object has
                    // a Rigidbody. Unity also sends Stay and Exit messages, and it needs a
                    // Rigidbody on one of the two objects before it sends any.
                    if (a.isTrigger || b.isTrigger) {
                        if (started) {
                            contacts.Add(("OnTriggerEnter", a.gameObject, b));
                            contacts.Add(("OnTriggerEnter", b.gameObject, a));
                        }
                        continue;
                    }
                    PushApart(a.GetComponent<Rigidbody>(), b.GetComponent<Rigidbody>(),
                            apart.sqrMagnitude > 0f ? apart.normalized : Vector3.up, overlap);
                    if (started) {
                        contacts.Add(("OnCollisionEnter", a.gameObject, new Collision { gameObject = b.gameObject }));
                        contacts.Add(("OnCollisionEnter", b.gameObject, new Collision { gameObject = a.gameObject }));
                    }
                }
            }
            s_touching.Clear();
            s_touching.UnionWith(touching);
            foreach (var (message, target, argument) in contacts)
                Engine.Send(target, message, argument);
        }

        /// <summary>Moves the bodies out of each other by their inverse masses, and they bounce.</summary>
        private static void PushApart(Rigidbody a, Rigidbody b, Vector3 normal, float overlap) {
            float wa = a != null ? 1f / a.mass : 0f, wb = b != null ? 1f / b.mass : 0f;
            if (wa + wb == 0f)
                return;
            Vector3 va = a?.velocity ?? Vector3.zero, vb = b?.velocity ?? Vector3.zero;
            float closing = Vector3.Dot(vb - va, normal);
            // Every solid contact here bounces back half the closing speed, while under Unity's
            // default physic material the bounciness is zero.
            float impulse = closing < 0f ? -(1f + Bounce) * closing / (wa + wb) : 0f;
            if (a != null) {
                a.transform.position -= normal * (overlap * wa / (wa + wb));
                a.velocity -= normal * (impulse * wa);
            }
            if (b != null) {
                b.transform.position += normal * (overlap * wb / (wa + wb));
                b.velocity += normal * (impulse * wb);
            }
        }
    }
}
