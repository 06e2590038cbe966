// Stand-in for Unity's Android bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass,
// AndroidJavaProxy): there is no Java VM. A Java class name maps to a C# stand-in class marked
// [JavaClass("java.class.Name")] (see Android/ChannelSdk.cs); calls reach its members by name
// through reflection, and the stand-ins call a proxy's methods back by name through Invoke.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>What the bridge throws for a Java-side error (missing class, method or field).</summary>
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    /// <summary>Marks a C# class as the stand-in for the named Java class.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class JavaClassAttribute : Attribute
    {
        public JavaClassAttribute(string name) => Name = name;
        public string Name { get; }
    }

    /// <summary>Java class name to stand-in type, filled from the [JavaClass] marks in this assembly.</summary>
    internal static class JavaClassRegistry
    {
        private static readonly Dictionary<string, Type> Classes = LoadableTypes()
            .Select(t => (Type: t, Mark: t.GetCustomAttribute<JavaClassAttribute>()))
            .Where(x => x.Mark != null)
            .ToDictionary(x => x.Mark.Name, x => x.Type);

        private static IEnumerable<Type> LoadableTypes()
        {
            try
            {
                return typeof(JavaClassRegistry).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        public static Type Find(string className) =>
            className != null && Classes.TryGetValue(className, out Type type)
                ? type
                : throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
    }

    /// <summary>Picks a method or constructor by name and arity and calls it, as JNI would.</summary>
    internal static class JavaReflection
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static object CallMethod(Type type, object target, string name, object[] args, string owner)
        {
            IEnumerable<MethodBase> methods = type.GetMethods(AnyInstance).Where(m => m.Name == name);
            MethodBase method = Bind(methods, args)
                ?? throw new AndroidJavaException($"java.lang.NoSuchMethodError: no method '{name}' taking {args.Length} argument(s) in {owner}");
            return Run(() => method.Invoke(target, args));
        }

        public static object Construct(Type type, object[] args, string className)
        {
            MethodBase ctor = Bind(type.GetConstructors(AnyInstance), args)
                ?? throw new AndroidJavaException($"java.lang.NoSuchMethodError: no constructor taking {args.Length} argument(s) in {className}");
            return Run(() => ((ConstructorInfo)ctor).Invoke(args));
        }

        // Best match by arity and argument types: same type 2, assignable 1, null to a reference 1.
        private static MethodBase Bind(IEnumerable<MethodBase> candidates, object[] args)
        {
            MethodBase best = null;
            int bestScore = -1;
            foreach (MethodBase candidate in candidates)
            {
                ParameterInfo[] parameters = candidate.GetParameters();
                if (parameters.Length != args.Length)
                    continue;
                int score = 0;
                for (int i = 0; i < args.Length; i++)
                {
                    int s = Score(parameters[i].ParameterType, args[i]);
                    if (s < 0)
                    {
                        score = -1;
                        break;
                    }
                    score += s;
                }
                if (score > bestScore)
                {
                    best = candidate;
                    bestScore = score;
                }
            }
            return best;
        }

        private static int Score(Type parameter, object arg)
        {
            if (arg == null)
                return !parameter.IsValueType || Nullable.GetUnderlyingType(parameter) != null ? 1 : -1;
            if (arg.GetType() == parameter)
                return 2;
            return parameter.IsInstanceOfType(arg) ? 1 : -1;
        }

        private static object Run(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    public class AndroidJavaObject
    {
        // The stand-in object standing for the Java object; null for a class.
        internal object instance;
        internal Type type;
        internal string className;

        private protected AndroidJavaObject() { }

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            type = JavaClassRegistry.Find(className);
            instance = JavaReflection.Construct(type, ToJava(args), className);
        }

        internal static AndroidJavaObject Wrap(object javaObject) => javaObject == null
            ? null
            : javaObject as AndroidJavaObject
                ?? new AndroidJavaObject { instance = javaObject, type = javaObject.GetType(), className = javaObject.GetType().Name };

        public void Call(string methodName, params object[] args) => Invoke(methodName, args);

        public T Call<T>(string methodName, params object[] args) => ToCSharp<T>(Invoke(methodName, args));

        public T GetStatic<T>(string fieldName)
        {
            const BindingFlags anyStatic = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo field = type.GetField(fieldName, anyStatic);
            PropertyInfo property = field == null ? type.GetProperty(fieldName, anyStatic) : null;
            if (field == null && property == null)
                throw new AndroidJavaException($"java.lang.NoSuchFieldError: no static field '{fieldName}' in {className}");
            return ToCSharp<T>(field != null ? field.GetValue(null) : property.GetValue(null));
        }

        public override string ToString() => instance?.ToString() ?? className;

        private object Invoke(string methodName, object[] args)
        {
            if (instance == null)
                throw new AndroidJavaException($"java.lang.NullPointerException: '{methodName}' called on class {className}, not on an object");
            return JavaReflection.CallMethod(type, instance, methodName, ToJava(args), className);
        }

        // Java receives the Java objects behind wrappers; proxies and plain values pass as they are.
        private static object[] ToJava(object[] args) =>
            args == null ? Array.Empty<object>() : args.Select(a => a is AndroidJavaObject j ? j.instance : a).ToArray();

        private static T ToCSharp<T>(object result)
        {
            if (result == null)
                return default;
            if (result is T same)
                return same;
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)Wrap(result);
            if (typeof(T) == typeof(AndroidJavaObject[]) && result is Array array)
                return (T)(object)array.Cast<object>().Select(Wrap).ToArray();
            return (T)Convert.ChangeType(result, typeof(T));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            this.className = className;
            type = JavaClassRegistry.Find(className);
        }
    }

    /// <summary>A C# object handed to Java as an implementation of a Java interface.</summary>
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface) => this.javaInterface = javaInterface;

        /// <summary>How the Java side calls the proxy: the method of that name and arity, public or not.</summary>
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            object result = JavaReflection.CallMethod(GetType(), this, methodName, args ?? Array.Empty<object>(), "proxy " + javaInterface);
            return AndroidJavaObject.Wrap(result);
        }
    }
}
