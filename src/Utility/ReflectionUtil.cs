/*
 * Reaches instance members by name through reflection, public or not; static members are not
 * found. A name with no match makes GetField or GetMethod return null, so the next call throws
 * NullReferenceException. An overloaded method name makes GetMethod throw AmbiguousMatchException.
 */
using System;
using System.Reflection;

namespace LightLDAP.Utility
{
    /// <summary>
    /// Reads, writes and calls members of an object by name, private ones included.
    /// </summary>
    public class ReflectionUtil
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T GetField<T>(Type type, string name, object target)
        {
            return (T)type.GetField(name, Flags).GetValue(target);
        }

        public static void SetField(Type type, string name, object target, object value)
        {
            type.GetField(name, Flags).SetValue(target, value);
        }

        public static T ExecuteMethod<T>(Type type, string name, object target, params object[] args)
        {
            return (T)type.GetMethod(name, Flags).Invoke(target, args);
        }
    }
}
