// Stand-in for Unity's physics (Rigidbody, sphere and box colliders, collisions, triggers,
// Physics.OverlapSphere): plain and small, not a physics engine. Bodies move by force over mass,
// velocity and drag; no gravity and no rotation are simulated. Boxes are axis-aligned and sized
// from the transform's lossyScale. Overlapping solid colliders are pushed apart.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        internal Vector3 force;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>A force in newtons, acting over the next physics step.</summary>
        public void AddForce(Vector3 addedForce) => force += addedForce;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
        internal Vector3 WorldCenter => transform.position;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal Vector3 HalfExtents
        {
            get { Vector3 h = Vector3.Scale(transform.lossyScale, size) / 2f; return new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z)); }
        }
    }

    public struct ContactPoint
    {
        /// <summary>Points from the other collider towards the body that receives the message.</summary>
        public Vector3 normal;
    }

    public sealed class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            var found = new List<Collider>();
            foreach (Collider c in ActiveColliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && SphereDepth(c, position, radius, out _) > 0)
                    found.Add(c);
            return found.ToArray();
        }

        /// <summary>Colliders here always stand where their transforms are, so there is nothing to sync.</summary>
        public static void SyncTransforms() { }

        /// <summary>Colliders closer than this are in contact, as with Unity's default contact offset.</summary>
        const float ContactOffset = 0.01f;

        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() => touching.Clear();

        internal static List<Collider> ActiveColliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Collider collider && collider.enabled) list.Add(collider);
            return list;
        }

        internal static void Simulate(float dt)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                Rigidbody body = go.GetComponent<Rigidbody>();
                if (body == null || body.isKinematic || !go.activeInHierarchy) continue;
                body.velocity += body.force / body.mass * dt;
                body.velocity *= 1f / (1f + body.drag * dt);
                body.force = Vector3.zero;
                body.position += body.velocity * dt;
            }

            List<Collider> colliders = ActiveColliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Here only pairs in which neither collider has a Rigidbody are skipped. By
                    // default Unity sends no collision messages between two kinematic bodies, or
                    // between a kinematic body and a collider without a Rigidbody, while this stub
                    // does.
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    float depth = Depth(a, b, out Vector3 normal);
                    if (!(depth > -ContactOffset)) continue;
                    now.Add((a, b));
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && depth > 0) Separate(Dynamic(a), Dynamic(b), normal, depth);
                    bool stay = touching.Contains((a, b));
                    if (trigger)
                    {
                        Engine.Send(a.gameObject, stay ? "OnTriggerStay" : "OnTriggerEnter", b);
                        Engine.Send(b.gameObject, stay ? "OnTriggerStay" : "OnTriggerEnter", a);
                    }
                    else
                    {
                        string message = stay ? "OnCollisionStay" : "OnCollisionEnter";
                        Engine.Send(a.gameObject, message, Hit(b, normal));
                        Engine.Send(b.gameObject, message, Hit(a, -normal));
                    }
                }

            foreach ((Collider a, Collider b) in touching)
                if (!now.Contains((a, b)))
                {
                    bool trigger = a.isTrigger || b.isTrigger;
                    // The Collision for an exit here carries one contact with a zero normal. In
                    // Unity the Collision passed to OnCollisionExit has no contact points.
                    Engine.Send(a.gameObject, trigger ? "OnTriggerExit" : "OnCollisionExit", trigger ? b : Hit(b, Vector3.zero));
                    Engine.Send(b.gameObject, trigger ? "OnTriggerExit" : "OnCollisionExit", trigger ? a : Hit(a, Vector3.zero));
                }
            touching.Clear();
            touching.UnionWith(now);
        }

        static Rigidbody Dynamic(Collider c)
        {
            Rigidbody body = c.attachedRigidbody;
            return body != null && !body.isKinematic ? body : null;
        }

        static Collision Hit(Collider other, Vector3 normal) =>
            new Collision { collider = other, contacts = new[] { new ContactPoint { normal = normal } } };

        /// <summary>Pushes the bodies apart along normal (from b to a) and stops their motion into each other.</summary>
        static void Separate(Rigidbody a, Rigidbody b, Vector3 normal, float depth)
        {
            float share = a != null && b != null ? 0.5f : 1f;
            if (a != null)
            {
                a.position += normal * depth * share;
                float into = Vector3.Dot(a.velocity, normal);
                if (into < 0) a.velocity -= normal * into;
            }
            if (b != null)
            {
                b.position -= normal * depth * share;
                float into = Vector3.Dot(b.velocity, -normal);
                if (into < 0) b.velocity += normal * into;
            }
        }

        /// <summary>How far two colliders overlap (negative: the gap); normal points from b towards a.</summary>
        static float Depth(Collider a, Collider b, out Vector3 normal)
        {
            if (a is SphereCollider sa)
                return SphereDepth(b, sa.WorldCenter, sa.WorldRadius, out normal);
            if (b is SphereCollider sb)
            {
                float depth = SphereDepth(a, sb.WorldCenter, sb.WorldRadius, out normal);
                normal = -normal;
                return depth;
            }
            BoxCollider ba = (BoxCollider)a, bb = (BoxCollider)b;
            Vector3 d = ba.WorldCenter - bb.WorldCenter, reach = ba.HalfExtents + bb.HalfExtents;
            var overlap = new Vector3(reach.x - Math.Abs(d.x), reach.y - Math.Abs(d.y), reach.z - Math.Abs(d.z));
            normal = Vector3.zero;
            if (overlap.x <= overlap.y && overlap.x <= overlap.z) normal.x = d.x >= 0 ? 1 : -1;
            else if (overlap.y <= overlap.z) normal.y = d.y >= 0 ? 1 : -1;
            else normal.z = d.z >= 0 ? 1 : -1;
            return Math.Min(overlap.x, Math.Min(overlap.y, overlap.z));
        }

        /// <summary>How far a sphere overlaps collider c (negative: the gap); normal points from c towards the sphere.</summary>
        static float SphereDepth(Collider c, Vector3 centre, float radius, out Vector3 normal)
        {
            normal = Vector3.zero;
            if (c is SphereCollider s)
            {
                Vector3 d = centre - s.WorldCenter;
                float distance = d.magnitude;
                normal = distance > 1e-6f ? d / distance : Vector3.up;
                return radius + s.WorldRadius - distance;
            }
            var box = (BoxCollider)c;
            Vector3 h = box.HalfExtents, local = centre - box.WorldCenter;
            var closest = new Vector3(Math.Clamp(local.x, -h.x, h.x), Math.Clamp(local.y, -h.y, h.y), Math.Clamp(local.z, -h.z, h.z));
            Vector3 outside = local - closest;
            if (outside.sqrMagnitude > 1e-12f)
            {
                float distance = outside.magnitude;
                normal = outside / distance;
                return radius - distance;
            }
            // The centre is inside the box: it leaves by the nearest face.
            float dx = h.x - Math.Abs(local.x), dy = h.y - Math.Abs(local.y), dz = h.z - Math.Abs(local.z);
            if (dx <= dy && dx <= dz) { normal.x = local.x >= 0 ? 1 : -1; return dx + radius; }
            if (dy <= dz) { normal.y = local.y >= 0 ? 1 : -1; return dy + radius; }
            normal.z = local.z >= 0 ? 1 : -1;
            return dz + radius;
        }
    }
}
