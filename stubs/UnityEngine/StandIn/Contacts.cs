// Part of the Unity stand-in: the tests' entry for trigger contacts, as nothing moves or collides
// here. A test says that a collider entered or left a trigger; the engine then sends
// OnTriggerEnter or OnTriggerExit as the physics engine does after its step.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class Contacts
    {
        /// <summary>The collider entered the trigger: each side's scripts get the other side's
        /// collider.</summary>
        public static void TriggerEnter(Collider trigger, Collider other) => Send("OnTriggerEnter", trigger, other);

        /// <summary>The collider left the trigger.</summary>
        public static void TriggerExit(Collider trigger, Collider other) => Send("OnTriggerExit", trigger, other);

        /// <summary>Nothing happens unless both colliders are enabled on active objects and one of
        /// them moves with a rigidbody. The message goes to every script of the collider's object
        /// and of its rigidbody's object, disabled scripts included, as Unity does.</summary>
        private static void Send(string message, Collider trigger, Collider other)
        {
            if (!Touching(trigger) || !Touching(other)) return;
            if (trigger.attachedRigidbody == null && other.attachedRigidbody == null) return;
            Deliver(message, trigger, other);
            Deliver(message, other, trigger);
        }

        private static bool Touching(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        private static void Deliver(string message, Collider receiver, Collider argument)
        {
            var objects = new List<GameObject> { receiver.gameObject };
            var body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != receiver.gameObject) objects.Add(body.gameObject);
            foreach (var script in objects.SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList())
            {
                if (!script) continue;
                Messages.Call(script, Find(script.GetType(), message), argument);
            }
        }

        private static MethodInfo Find(System.Type type, string name)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, new[] { typeof(Collider) }, null);
                if (m != null) return m;
            }
            return null;
        }
    }
}
