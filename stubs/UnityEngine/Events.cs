// A stand-in for the Unity engine: UnityEvent with runtime listeners and the persistent listeners
// the host wires, as the engine's inspector would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    /// <summary>
    /// Holds the persistent calls: a target object and the name of one of its public methods, with
    /// no argument, a fixed argument, or the event's own argument. Instantiate copies them with the
    /// targets re-pointed; runtime listeners are not copied.
    /// </summary>
    public abstract class UnityEventBase : IEngineCloneable
    {
        private sealed class PersistentCall
        {
            public Object target;
            public string methodName;
            public object argument;
        }

        private List<PersistentCall> persistentCalls = new List<PersistentCall>();

        /// <summary>
        /// Host side: adds a call to the public method <paramref name="methodName"/> of
        /// <paramref name="target"/>. With an argument the method takes it; without one it takes no
        /// argument, or the event's own argument when the event has one.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            if (ReferenceEquals(target, null)) throw new ArgumentNullException(nameof(target));
            if (FindMethod(target, methodName, argument, true) == null && FindMethod(target, methodName, argument, false) == null)
            {
                throw new ArgumentException($"{target.GetType().Name} has no public method {methodName} that fits.");
            }
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        private static MethodInfo FindMethod(Object target, string methodName, object argument, bool withEventArgument, Type eventArgumentType = null)
        {
            var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == methodName).ToArray();
            if (argument != null)
            {
                return methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(argument));
            }
            if (withEventArgument)
            {
                return methods.FirstOrDefault(m => m.GetParameters().Length == 1 &&
                                                   (eventArgumentType == null || m.GetParameters()[0].ParameterType.IsAssignableFrom(eventArgumentType)));
            }
            return methods.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        /// <summary>Persistent calls run first, as in the engine; a destroyed target is skipped.</summary>
        protected void InvokePersistent(bool hasEventArgument, Type eventArgumentType, object eventArgument)
        {
            foreach (var call in persistentCalls.ToArray())
            {
                if (call.target == null) continue;
                MethodInfo method = null;
                object[] arguments = null;
                if (call.argument != null)
                {
                    method = FindMethod(call.target, call.methodName, call.argument, false);
                    arguments = new[] { call.argument };
                }
                else
                {
                    if (hasEventArgument)
                    {
                        method = FindMethod(call.target, call.methodName, null, true, eventArgumentType);
                        arguments = new[] { eventArgument };
                    }
                    if (method == null)
                    {
                        method = FindMethod(call.target, call.methodName, null, false);
                        arguments = null;
                    }
                }
                if (method == null) continue;
                try
                {
                    method.Invoke(call.target, arguments);
                }
                catch (TargetInvocationException exception) when (exception.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                }
            }
        }

        public object CloneWith(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.persistentCalls = persistentCalls
                .Select(call => new PersistentCall { target = remap(call.target), methodName = call.methodName, argument = call.argument is Object o ? remap(o) : call.argument })
                .ToList();
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            InvokePersistent(false, null, null);
            foreach (var listener in listeners.ToArray()) listener();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(true, typeof(T0), arg0);
            foreach (var listener in listeners.ToArray()) listener(arg0);
        }
    }
}
