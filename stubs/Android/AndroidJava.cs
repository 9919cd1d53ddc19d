// Stand-in for the engine's Java bridge (AndroidJavaClass/AndroidJavaObject): each Java class the game names is a small
// C# stand-in found by its Java name; calls go to its methods of the same name by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>
        {
            { "com.minotia.curiouslocalization.CuriousLocalization", typeof(AndroidStandIns.CuriousLocalization) },
            { "com.prime31.LocalyticsPlugin", typeof(AndroidStandIns.LocalyticsPlugin) },
            { "com.valvorio.zapparTexturePtr.Bridge", typeof(AndroidStandIns.ZapparBridge) },
        };

        private readonly Type type;
        private readonly object target;

        /// <summary>Creates a Java object of the named class.</summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            type = FindClass(className);
            target = Activator.CreateInstance(type, args);
        }

        protected AndroidJavaObject(Type type, object target)
        {
            this.type = type;
            this.target = target;
        }

        protected static Type FindClass(string className)
        {
            if (!classes.TryGetValue(className, out Type type))
            {
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            }
            return type;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Wrap<T>(Invoke(methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Wrap<T>(Invoke(methodName, args));
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, whose Dispose releases the underlying Java
        /// reference.
        /// </summary>
        public void Dispose()
        {
        }

        private object Invoke(string methodName, object[] args)
        {
            // Takes the first public method with this name and argument count, for Call and
            // CallStatic alike; Unity instead matches the Java signature built from the argument
            // types and keeps static and instance calls apart.
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new Exception("java.lang.NoSuchMethodError: " + type.Name + "." + methodName);
            }
            try
            {
                return method.Invoke(method.IsStatic ? null : target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>A Java object comes back wrapped; strings and primitives come back as they are.</summary>
        private static T Wrap<T>(object result)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return result == null ? default(T) : (T)(object)new AndroidJavaObject(result.GetType(), result);
            }
            return (T)result;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>The named Java class, for its static methods.</summary>
        public AndroidJavaClass(string className) : base(FindClass(className), null)
        {
        }
    }
}
