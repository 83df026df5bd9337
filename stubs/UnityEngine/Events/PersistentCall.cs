// Part of the Unity stand-in for UnityEngine.Events: a UnityEvent's listeners wired in the
// inspector, as a scene saves them (m_PersistentCalls.m_Calls): the target object, the name of
// its method, and the argument the inspector gives it. Unity's call mode is the method's
// parameter: none, or one of the argument cache's types (the bool and the int that content uses).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    internal class PersistentCallGroup
    {
        [SerializeField]
        private List<PersistentCall> m_Calls = new List<PersistentCall>();

        public void Invoke()
        {
            foreach (var call in m_Calls.ToArray()) call.Invoke();
        }
    }

    [Serializable]
    internal class PersistentCall
    {
        [SerializeField]
        private Object m_Target;

        [SerializeField]
        private string m_MethodName;

        [SerializeField]
        private ArgumentCache m_Arguments = new ArgumentCache();

        /// <summary>Calls the target's method of that name with no parameter or one; nothing when
        /// the target is gone.</summary>
        public void Invoke()
        {
            if (!m_Target) return;
            var method = m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                             .FirstOrDefault(m => m.Name == m_MethodName && m.GetParameters().Length <= 1)
                         ?? throw new MissingMethodException(m_Target.GetType().FullName, m_MethodName);
            var parameters = method.GetParameters();
            var arguments = parameters.Length == 0 ? null : new[] { m_Arguments.For(parameters[0].ParameterType) };
            method.Invoke(m_Target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }
    }

    [Serializable]
    internal class ArgumentCache
    {
        [SerializeField]
        private int m_IntArgument;

        [SerializeField]
        private bool m_BoolArgument;

        /// <summary>The argument for a parameter of this type: a bool, else the int.</summary>
        public object For(Type type)
        {
            if (type == typeof(bool)) return m_BoolArgument;
            return m_IntArgument;
        }
    }
}
