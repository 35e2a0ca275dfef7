// Stand-in for the Android platform (Mono.Android): resources. The platform's own ids live in a
// small table (Resources.System); an app's ids come from the resource designer class
// (_Microsoft.Android.Resource.Designer.Resource) of each loaded assembly, and its layout and
// drawable files are that assembly's embedded resources named ".../layout/<name>.xml",
// ".../drawable/<name>.png" and so on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        static readonly Dictionary<string, int> s_platformIds = new()
        {
            ["content"] = Android.Resource.Id.Content,
            ["message"] = Android.Resource.Id.Message,
            ["title"] = Android.Resource.Id.Title,
            ["button1"] = Android.Resource.Id.Button1,
            ["button2"] = Android.Resource.Id.Button2,
            ["button3"] = Android.Resource.Id.Button3,
            // internal ids (com.android.internal.R.id)
            ["timePicker"] = 0x01020313,
            ["datePicker"] = 0x01020314,
        };

        static readonly Resources s_system = new(true);

        readonly bool _system;

        internal Resources(bool system)
        {
            _system = system;
        }

        /// <summary>The platform's resources (no app resources).</summary>
        public static Resources System => s_system;

        /// <returns>the id, or 0 when there is no such resource</returns>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // Platform names resolve only for type "id" with package "android" and only those in
            // the table, and an app lookup ignores defPackage; Android also accepts other platform
            // resource types and a name of the form "package:type/entry".
            if (defPackage == "android" || _system)
                return defType == "id" && defPackage == "android" && s_platformIds.TryGetValue(name, out var id) ? id : 0;
            return ResourceTable.FindId(defType, name) ?? 0;
        }

        internal static int PlatformId(string name)
            => s_platformIds.TryGetValue(name, out var id) ? id : throw new NotFoundException("android:id/" + name);

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string name) : base(name)
            {
            }
        }
    }

    /// <summary>Finds the app resources of the loaded assemblies.</summary>
    internal static class ResourceTable
    {
        const string DesignerName = "_Microsoft.Android.Resource.Designer.Resource";

        internal sealed record Entry(Assembly Assembly, string Type, string Name, int Id);

        static IEnumerable<Entry> Entries()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                Type designer;
                try
                {
                    designer = assembly.GetType(DesignerName, false);
                }
                catch (Exception)
                {
                    continue;
                }
                if (designer == null)
                    continue;
                foreach (var kind in designer.GetNestedTypes())
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                    if (field.IsLiteral && field.FieldType == typeof(int))
                        yield return new Entry(assembly, kind.Name.ToLowerInvariant(), field.Name, (int)field.GetRawConstantValue());
            }
        }

        /// <param name="type">"layout", "drawable", "id", ...</param>
        public static Entry Find(string type, int id)
            => Entries().FirstOrDefault(e => e.Type == type && e.Id == id)
               ?? throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));

        public static int? FindId(string type, string name, Assembly preferred = null)
        {
            var matches = Entries().Where(e => e.Type == type && e.Name == name).ToList();
            var match = matches.FirstOrDefault(e => e.Assembly == preferred) ?? matches.FirstOrDefault();
            return match?.Id;
        }

        /// <summary>Opens the embedded file of a resource, e.g. "layout/name.xml".</summary>
        public static Stream Open(Entry entry, out string fileName)
        {
            var pattern = new System.Text.RegularExpressions.Regex(
                "(^|[/.])" + entry.Type + "[/.]" + System.Text.RegularExpressions.Regex.Escape(entry.Name) + "\\.[A-Za-z0-9]+$");
            foreach (var resource in entry.Assembly.GetManifestResourceNames())
            {
                var normalized = resource.Replace('\\', '/');
                if (pattern.IsMatch(normalized))
                {
                    fileName = normalized;
                    return entry.Assembly.GetManifestResourceStream(resource);
                }
            }
            throw new Resources.NotFoundException(entry.Type + "/" + entry.Name);
        }
    }
}
