// Part of the Unity stand-in: the tests' entry for contacts. Bodies are not simulated here, so
// nothing ever meets; a test says that two colliders met or parted, and this sends the trigger or
// collision messages that the physics engine sends then, to the scripts on both sides.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class Contacts
    {
        /// <summary>
        /// One collider entered the other, a trigger: each side's scripts get OnTriggerEnter with the
        /// other side's collider. A side is its collider's object and, when the collider moves with
        /// a rigidbody on another object, that object too. As in the engine, a disabled collider or
        /// one on an inactive object meets nothing, nothing meets unless one side moves with a
        /// rigidbody, and disabled scripts still get the message.
        /// </summary>
        public static void TriggerEnter(Collider a, Collider b)
        {
            if (!CanMeet(a, b)) return;
            Send(a, "OnTriggerEnter", typeof(Collider), b);
            Send(b, "OnTriggerEnter", typeof(Collider), a);
        }

        /// <summary>The collider left the trigger: OnTriggerExit, as TriggerEnter.</summary>
        public static void TriggerExit(Collider a, Collider b)
        {
            if (!CanMeet(a, b)) return;
            Send(a, "OnTriggerExit", typeof(Collider), b);
            Send(b, "OnTriggerExit", typeof(Collider), a);
        }

        /// <summary>
        /// Two colliders hit each other, a moving into b at relativeVelocity, touching at the point
        /// with the normal pointing from b to a: each side's scripts get OnCollisionEnter with a
        /// Collision that names the other collider and its rigidbody, the velocity relative to that
        /// side (negated for b) and the contact. Sleeping bodies on either side wake.
        /// </summary>
        public static void Collide(Collider a, Collider b, Vector3 relativeVelocity, Vector3 point, Vector3 normal)
        {
            if (!CanMeet(a, b)) return;
            // A hit wakes the bodies.
            foreach (var body in new[] { a.attachedRigidbody, b.attachedRigidbody })
            {
                if (body != null) body.WakeUp();
            }
            Send(a, "OnCollisionEnter", typeof(Collision), Hit(b, relativeVelocity, point, normal));
            Send(b, "OnCollisionEnter", typeof(Collision), Hit(a, -relativeVelocity, point, -normal));
        }

        private static bool CanMeet(Collider a, Collider b)
            => Active(a) && Active(b) && (a.attachedRigidbody != null || b.attachedRigidbody != null);

        private static bool Active(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        private static Collision Hit(Collider other, Vector3 relativeVelocity, Vector3 point, Vector3 normal)
        {
            return new Collision
            {
                collider = other,
                rigidbody = other.attachedRigidbody,
                relativeVelocity = relativeVelocity,
                contacts = new[] { new ContactPoint { point = point, normal = normal } },
            };
        }

        /// <summary>The message, with its argument or without any, on every script of the side.</summary>
        private static void Send(Collider side, string message, Type argumentType, object argument)
        {
            var objects = new List<GameObject> { side.gameObject };
            var body = side.attachedRigidbody;
            if (body != null && body.gameObject != side.gameObject) objects.Add(body.gameObject);
            foreach (var script in objects.SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList())
            {
                if (script == null) continue;
                var withArgument = Find(script.GetType(), message, argumentType);
                if (withArgument != null) Messages.Call(script, withArgument, argument);
                else Messages.Call(script, Find(script.GetType(), message));
            }
        }

        private static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, parameters, null);
                if (m != null) return m;
            }
            return null;
        }
    }
}
