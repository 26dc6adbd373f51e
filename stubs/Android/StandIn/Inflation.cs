// Stand-in for Android's LayoutInflater machinery: builds the view tree of a layout XML file. Each element's tag names
// its view type (short names are Android.Widget/Views/Webkit types; dotted C# names, [Register] names and Java names
// are looked up in all loaded assemblies); the view is constructed through (Context, IAttributeSet) or (Context) and
// keeps the element's attributes in View.InflatedAttributes. <include>, <merge> and <fragment> work as on Android.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;

namespace StandIn.Droid
{
    public static class Inflation
    {
        // The element's attributes keyed by prefixed name ("android:text", "local:MvxBind"), values as written.
        public static Dictionary<string, string> Attributes(XElement element)
        {
            var attributes = new Dictionary<string, string>();
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var prefix = attribute.Name.Namespace == XNamespace.None ? null : element.GetPrefixOfNamespace(attribute.Name.Namespace);
                attributes[prefix == null ? attribute.Name.LocalName : prefix + ":" + attribute.Name.LocalName] = attribute.Value;
            }
            return attributes;
        }

        public static View Inflate(Context context, XElement xml, ViewGroup root, bool attachToRoot)
        {
            // A merge layout goes into root whether or not attachToRoot is set, and a null root is
            // not rejected; Android's LayoutInflater throws InflateException unless root is
            // non-null and attachToRoot is true.
            if (xml.Name.LocalName == "merge")
            {
                AddChildren(context, xml, root);
                return root;
            }
            var view = Create(context, xml);
            if (root != null)
            {
                view.LayoutParameters = root.GenerateLayoutParams(Inflation.Attributes(xml));
            }
            AddChildren(context, xml, view as ViewGroup);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        static void AddChildren(Context context, XElement xml, ViewGroup parent)
        {
            foreach (var element in xml.Elements())
            {
                var attributes = Attributes(element);
                switch (element.Name.LocalName)
                {
                    // The element is skipped here; Android's LayoutInflater makes the enclosing
                    // view take focus.
                    case "requestFocus":
                        break;
                    case "include":
                        var included = AppResources.Xml(AppResources.ResolveId(attributes["layout"]));
                        var view = Inflate(context, included, parent, included.Name.LocalName == "merge");
                        if (view != parent)
                        {
                            if (attributes.TryGetValue("android:id", out var id))
                            {
                                view.Id = AppResources.ResolveId(id);
                            }
                            view.ApplyAttributes(attributes);
                            parent.AddView(view);
                        }
                        break;
                    case "fragment":
                        parent.AddView(CreateFragment(context, attributes, parent));
                        break;
                    default:
                        var child = Create(context, element);
                        child.LayoutParameters = parent.GenerateLayoutParams(attributes);
                        AddChildren(context, element, child as ViewGroup);
                        parent.AddView(child);
                        break;
                }
            }
            // Only ViewGroups get FinishInflate here, and so does the parent a merge is inflated
            // into; Android calls onFinishInflate on every inflated view, leaf or not, but not on
            // a merge's parent for that merge.
            parent?.FinishInflate();
        }

        static View Create(Context context, XElement element)
        {
            var attributes = Attributes(element);
            var tag = element.Name.LocalName == "view" ? attributes["class"] : element.Name.LocalName;
            var type = ViewTypes.Find(tag) ?? throw new InflateException("Error inflating class " + tag);
            var attributeSet = new XmlAttributeSet(attributes);
            var constructor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            View view;
            try
            {
                // A type without the (Context, IAttributeSet) constructor is built through
                // (Context) here; Android's LayoutInflater needs the two-argument constructor and
                // throws InflateException without it.
                view = (View)(constructor != null ? constructor.Invoke(new object[] { context, attributeSet }) : Activator.CreateInstance(type, context));
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException("Error inflating class " + tag, e.InnerException);
            }
            view.InflatedAttributes = attributes;
            if (attributes.TryGetValue("android:id", out var id))
            {
                view.Id = AppResources.ResolveId(id);
            }
            view.ApplyAttributes(attributes);
            return view;
        }

        // <fragment android:name="..."/>: the fragment joins its activity's fragment manager and its view goes here.
        static View CreateFragment(Context context, Dictionary<string, string> attributes, ViewGroup parent)
        {
            var name = attributes.TryGetValue("android:name", out var n) ? n : attributes["class"];
            var type = ViewTypes.Find(name) ?? throw new InflateException("Error inflating fragment " + name);
            var container = new Android.Widget.FrameLayout(context);
            container.LayoutParameters = parent.GenerateLayoutParams(attributes);
            // A fragment with neither id nor tag is accepted here with id 0; Android throws unless
            // the element has an id, a tag or a parent with an id.
            var id = attributes.TryGetValue("android:id", out var idText) ? AppResources.ResolveId(idText) : 0;
            attributes.TryGetValue("android:tag", out var tag);
            var fragment = (FragmentCore)Activator.CreateInstance(type);
            var activity = (Activity)context;
            var manager = fragment is Fragment ? (FragmentManagerCore)activity.FragmentManager : ((Android.Support.V4.App.FragmentActivity)activity).SupportFragmentManager;
            manager.Add(fragment, container, id, tag);
            return container;
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    public class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly List<KeyValuePair<string, string>> _attributes;

        public XmlAttributeSet(IDictionary<string, string> attributes)
        {
            _attributes = attributes.ToList();
        }

        public int AttributeCount => _attributes.Count;

        public string GetAttributeName(int index) => _attributes[index].Key;

        public string GetAttributeValue(int index) => _attributes[index].Value;

        public string GetAttributeValue(string namespaceUri, string name)
        {
            // The namespace argument is ignored and any prefix matches; Android matches the
            // attribute's namespace.
            return _attributes.FirstOrDefault(a => a.Key == name || a.Key.EndsWith(":" + name)).Value;
        }
    }

    // Finds the C# type of a layout, menu or preference XML tag.
    public static class ViewTypes
    {
        static readonly string[] ShortNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit.", "Android.Preferences." };

        // Java packages whose Xamarin namespace is not the package with each segment capitalised.
        public static readonly Dictionary<string, string> JavaPackages = new Dictionary<string, string>
        {
            { "com.github.clans.fab.", "Clans.Fab." },
            { "com.google.android.gms.maps.", "Android.Gms.Maps." },
            { "com.facebook.", "Xamarin.Facebook." }
        };

        static Dictionary<string, Type> _types;
        static int _assemblyCount;

        public static Type Find(string name)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (_types == null || assemblies.Length != _assemblyCount)
            {
                _assemblyCount = assemblies.Length;
                _types = new Dictionary<string, Type>();
                foreach (var type in assemblies.Where(a => !a.IsDynamic).SelectMany(AppResources.Types).Where(t => typeof(Java.Lang.Object).IsAssignableFrom(t)))
                {
                    var fullName = type.FullName.Replace('+', '.');
                    _types[fullName] = type;
                    _types.TryAdd(fullName.ToLowerInvariant(), type);
                    var register = type.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false)?.Name;
                    if (register != null)
                    {
                        _types.TryAdd(register.Replace('/', '.'), type);
                    }
                }
            }
            var candidates = name.Contains('.') ? new List<string> { name } : ShortNamespaces.Select(ns => ns + name).ToList();
            foreach (var package in JavaPackages.Where(p => name.StartsWith(p.Key)))
            {
                candidates.Add(package.Value + name.Substring(package.Key.Length));
            }
            candidates.Add(string.Join(".", name.Split('.').Select(s => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1))));
            foreach (var candidate in candidates)
            {
                if (_types.TryGetValue(candidate, out var type) || _types.TryGetValue(candidate.ToLowerInvariant(), out type))
                {
                    return type;
                }
            }
            return null;
        }
    }
}
