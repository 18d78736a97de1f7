// Stand-in for Unity's physics: a plain step that applies gravity to Rigidbodies, moves and turns them, and
// sends OnTriggerEnter(Collider) when a body's collider starts to overlap a trigger collider (tested by bounds).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse,
        VelocityChange
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Sends only OnTriggerEnter, and non-trigger colliders never stop or push bodies. Unity
        /// resolves collisions and also sends OnTriggerStay, OnTriggerExit and the OnCollision
        /// messages.
        /// </summary>
        internal static void Simulate(double step)
        {
            var dt = (float)step;
            var bodies = Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody>()).ToList();
            foreach (var body in bodies)
                body.Step(dt);
            var triggers = Engine.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Collider>()).Where(c => c.isTrigger && c.enabled).ToList();
            touching.RemoveWhere(p => !p.Item1 || !p.Item2);
            foreach (var body in bodies)
            {
                if (!body) continue;
                foreach (var collider in body.GetComponentsInChildren<Collider>(false))
                {
                    foreach (var trigger in triggers)
                    {
                        if (!trigger || !collider || trigger.gameObject == collider.gameObject) continue;
                        var overlap = trigger.bounds.Intersects(collider.bounds);
                        if (overlap && touching.Add((trigger, collider)))
                        {
                            Send(trigger, collider);
                            Send(collider, trigger);
                        }
                        else if (!overlap)
                            touching.Remove((trigger, collider));
                    }
                }
            }
        }

        static void Send(Collider to, Collider other)
        {
            if (!to) return;
            foreach (var b in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (b.isActiveAndEnabled)
                    Message.Send(b, "OnTriggerEnter", other);
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 min => center - size / 2;
        public Vector3 max => center + size / 2;

        public bool Intersects(Bounds o) =>
            min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Force: velocity += force / mass * Time.deltaTime; break;
                default: velocity += force * Time.deltaTime; break;
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) =>
            angularVelocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? torque / mass : torque / mass * Time.deltaTime;

        internal void Step(float dt)
        {
            if (isKinematic) return;
            if (useGravity) velocity += Physics.gravity * dt;
            transform.position += velocity * dt;
            var w = angularVelocity * (dt * Mathf.Rad2Deg);
            transform.rotation = Quaternion.Euler(w) * transform.rotation;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        /// <summary>
        /// The base collider is an axis-aligned box whose size is the lossy scale, whatever its
        /// shape. Unity sizes bounds from the actual shape, such as a sphere's radius, and accounts
        /// for rotation.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.Scale(transform.lossyScale, Vector3.one));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Abs(Vector3.Scale(transform.lossyScale, size)));

        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }
}
