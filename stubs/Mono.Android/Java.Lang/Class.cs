// Stand-in for the Android platform (Mono.Android): java.lang.Class over .NET types. The platform's
// internal classes and private fields are not present here, so looking them up throws
// ClassNotFoundException / NoSuchFieldException as on a device that lacks them.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Java.Lang.Reflect;

namespace Java.Lang
{
    public sealed class Class : Object
    {
        static readonly ConcurrentDictionary<Type, Class> s_classes = new();

        Class(Type type)
        {
            Type = type;
        }

        internal Type Type { get; }

        public static Class FromType(Type type) => s_classes.GetOrAdd(type, t => new Class(t));

        /// <summary>Finds a class by its Java name among the loaded assemblies.</summary>
        public static Class ForName(string className)
        {
            var type = JavaTypes.Resolve(className);
            if (type == null)
                throw new ClassNotFoundException(className);
            return FromType(type);
        }

        /// <summary>
        /// Every name throws here, even a field the .NET type declares, whereas Java's
        /// getDeclaredField and getField return a matching field of the class.
        /// </summary>
        public Field GetDeclaredField(string name) => throw new NoSuchFieldException(name);

        public Field GetField(string name) => throw new NoSuchFieldException(name);

        /// <summary>
        /// These arrays are always empty here, whereas Java returns the class's declared fields and
        /// public constructors.
        /// </summary>
        public Field[] GetDeclaredFields() => new Field[0];

        public Constructor[] GetConstructors() => new Constructor[0];

        /// <summary>
        /// This uses the .NET full name, whereas Java's toString gives the Java class name and
        /// writes "interface" rather than "class" for an interface.
        /// </summary>
        public override string ToString() => "class " + Type.FullName;
    }

    /// <summary>Maps Java class names to the types that stand for them.</summary>
    internal static class JavaTypes
    {
        static readonly ConcurrentDictionary<string, Type> s_resolved = new();

        public static Type Resolve(string javaName)
        {
            if (string.IsNullOrEmpty(javaName))
                return null;
            if (s_resolved.TryGetValue(javaName, out var cached))
                return cached;

            var dotted = javaName.Replace('/', '.');
            var netName = dotted.Replace('$', '+');
            if (netName.StartsWith("android.view.", StringComparison.Ordinal))
                netName = "Android.Views." + netName.Substring("android.view.".Length);

            Type found = null;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(IsCandidate))
            {
                foreach (var type in SafeTypes(assembly))
                {
                    var register = type.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false);
                    if (register != null && register.Name.Replace('/', '.') == dotted)
                        return s_resolved[javaName] = type;
                    if (found == null && string.Equals(type.FullName, netName, StringComparison.OrdinalIgnoreCase))
                        found = type;
                }
            }

            return s_resolved[javaName] = found;
        }

        static bool IsCandidate(Assembly assembly)
        {
            var name = assembly.GetName().Name ?? "";
            return !assembly.IsDynamic && name != "mscorlib" && name != "netstandard"
                && !name.StartsWith("System", StringComparison.Ordinal) && !name.StartsWith("Microsoft", StringComparison.Ordinal);
        }

        static Type[] SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}

namespace Java.Lang.Reflect
{
    public class AccessibleObject : Java.Lang.Object
    {
        public bool Accessible { get; set; }
    }

    public sealed class Field : AccessibleObject
    {
        readonly FieldInfo _field;

        internal Field(FieldInfo field)
        {
            _field = field;
        }

        public Class Type => Class.FromType(_field.FieldType);

        public Java.Lang.Object Get(Java.Lang.Object obj) => (Java.Lang.Object)_field.GetValue(obj);

        public int GetInt(Java.Lang.Object obj) => (int)_field.GetValue(obj);

        public void Set(Java.Lang.Object obj, Java.Lang.Object value) => _field.SetValue(obj, value);
    }

    public sealed class Constructor : AccessibleObject
    {
        readonly ConstructorInfo _constructor;

        internal Constructor(ConstructorInfo constructor)
        {
            _constructor = constructor;
        }

        public Java.Lang.Object NewInstance(params Java.Lang.Object[] initargs) => (Java.Lang.Object)_constructor.Invoke(initargs);
    }
}
