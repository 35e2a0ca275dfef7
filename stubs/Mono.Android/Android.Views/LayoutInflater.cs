// Stand-in for the Android platform (Mono.Android): inflates the app's layout XML files into real
// stand-in views. A layout id is looked up in the resource designer classes of the loaded
// assemblies; its file is that assembly's embedded "layout/<name>.xml". A tag without a dot names
// a class of Android.Widget, Android.Views or Android.Webkit; a tag with a dot is a Java name
// ([Register("...")] on a type) or a .NET full name. The attributes read are android:id,
// android:text, android:hint, android:orientation and android:layout_width/layout_height.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        internal const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        internal LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var entry = ResourceTable.Find("layout", resource);
            XDocument document;
            using (var stream = ResourceTable.Open(entry, out _))
                document = XDocument.Load(stream, LoadOptions.SetLineInfo);

            var element = document.Root;
            var view = CreateView(element, entry.Assembly);
            var attrs = new XmlAttributeSet(element);
            if (root != null)
            {
                var layoutParams = root.GenerateLayoutParams(attrs);
                if (attachToRoot)
                    root.AddView(view, layoutParams);
                else
                    view.LayoutParameters = layoutParams;
            }
            return attachToRoot && root != null ? root : view;
        }

        View CreateView(XElement element, System.Reflection.Assembly assembly)
        {
            var tag = element.Name.LocalName;
            // Special tags such as merge, include and requestFocus have no class here, so this
            // stub throws InflateException for them, while Android's inflater handles them itself.
            var type = ResolveTag(tag);
            if (type == null || !typeof(View).IsAssignableFrom(type))
                throw new InflateException(Where(element) + ": Error inflating class " + tag);

            var attrs = new XmlAttributeSet(element);
            View view;
            // When the class has no (Context, IAttributeSet) constructor, this stub falls back to
            // one that takes only a Context, while Android needs the two-argument constructor and
            // fails to inflate the view without it.
            var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            try
            {
                view = withAttrs != null
                    ? (View)withAttrs.Invoke(new object[] { Context, attrs })
                    : (View)Activator.CreateInstance(type, Context);
            }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                throw new InflateException(Where(element) + ": Error inflating class " + tag + ": " + e.InnerException.Message);
            }

            ApplyAttributes(view, attrs, assembly);

            foreach (var childElement in element.Elements())
            {
                if (view is not ViewGroup group)
                    throw new InflateException(Where(childElement) + ": " + tag + " cannot hold child views");
                var child = CreateView(childElement, assembly);
                group.AddView(child, group.GenerateLayoutParams(new XmlAttributeSet(childElement)));
            }
            return view;
        }

        static Type ResolveTag(string tag)
        {
            if (tag.Contains('.'))
                return Java.Lang.JavaTypes.Resolve(tag);
            foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
            {
                var type = typeof(View).Assembly.GetType(ns + tag, false);
                if (type != null)
                    return type;
            }
            return Java.Lang.JavaTypes.Resolve("android.widget." + tag) ?? Java.Lang.JavaTypes.Resolve("android.webkit." + tag);
        }

        static void ApplyAttributes(View view, IAttributeSet attrs, System.Reflection.Assembly assembly)
        {
            var id = attrs.GetAttributeValue(AndroidNamespace, "id");
            if (id != null)
                view.Id = ResolveId(id, assembly);

            if (view is TextView textView)
            {
                var text = attrs.GetAttributeValue(AndroidNamespace, "text");
                if (text != null)
                    textView.Text = text;
                var hint = attrs.GetAttributeValue(AndroidNamespace, "hint");
                if (hint != null)
                    textView.Hint = hint;
            }

            if (view is LinearLayout linearLayout)
            {
                var orientation = attrs.GetAttributeValue(AndroidNamespace, "orientation");
                if (orientation != null)
                    linearLayout.Orientation = orientation == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
            }
        }

        static int ResolveId(string value, System.Reflection.Assembly assembly)
        {
            if (value.StartsWith("@android:id/", StringComparison.Ordinal))
                return Resources.PlatformId(value.Substring("@android:id/".Length));
            var slash = value.IndexOf('/');
            if (value.StartsWith("@", StringComparison.Ordinal) && slash > 0)
            {
                var name = value.Substring(slash + 1);
                return ResourceTable.FindId("id", name, assembly) ?? throw new Resources.NotFoundException("id/" + name);
            }
            throw new InflateException("Invalid id " + value);
        }

        static string Where(XElement element)
            => "Binary XML file line #" + ((System.Xml.IXmlLineInfo)element).LineNumber;
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }
    }

    /// <summary>The attributes of one element of a layout file.</summary>
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly XElement _element;

        public XmlAttributeSet(XElement element)
        {
            _element = element;
        }

        public string GetAttributeValue(string namespaceURI, string name)
            => _element.Attribute(XName.Get(name, namespaceURI ?? string.Empty))?.Value;
    }
}
