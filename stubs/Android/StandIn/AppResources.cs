// Stand-in for the Android resource system (aapt's table and the APK's res/ and assets/ folders): the app's resources
// are files embedded in the app assembly as Resources/<folder>/<file> and Assets/<path>; their ids are the constants of
// the app's Resource class (found by reflection), mapped both ways. Names without a constant get an id of their own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace StandIn.Droid
{
    public static class AppResources
    {
        static readonly Dictionary<string, string> KindNames = new Dictionary<string, string>
        {
            { "Dimension", "dimen" }, { "Boolean", "bool" }, { "Attribute", "attr" }
        };

        static readonly Dictionary<string, string> AndroidColors = new Dictionary<string, string>
        {
            { "@android:color/white", "#ffffffff" }, { "@android:color/black", "#ff000000" }, { "@android:color/transparent", "#00000000" }
        };

        static Assembly _app;
        static Dictionary<string, int> _ids;
        static Dictionary<int, string> _names;
        static Dictionary<string, string> _values;
        static Dictionary<string, string[]> _arrays;
        static int _nextId = 0x7e000001;

        // The app assembly: the one holding the [Activity(MainLauncher = true)], unless the device names it.
        public static Assembly App
        {
            get
            {
                if (_app == null)
                {
                    App = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => Types(a).Any(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true));
                }
                return _app;
            }
            set
            {
                _app = value;
                Load();
            }
        }

        public static string PackageName => App?.GetName().Name.ToLowerInvariant();

        internal static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        static void Load()
        {
            _ids = new Dictionary<string, int>();
            _names = new Dictionary<int, string>();
            _values = new Dictionary<string, string>();
            _arrays = new Dictionary<string, string[]>();
            AddConstants(typeof(Android.Resource), "android:");
            var resource = _app == null ? null : Types(_app).FirstOrDefault(t => t.Name == "Resource" && t.GetNestedTypes().Length > 0);
            if (resource != null)
            {
                AddConstants(resource, "");
            }
            if (_app == null)
            {
                return;
            }
            // Only the unqualified values folder is read, so values-* variants such as
            // translations are never used. Android picks among them by the device configuration.
            foreach (var name in _app.GetManifestResourceNames().Where(n => Normalize(n).StartsWith("resources/values/")))
            {
                using (var stream = _app.GetManifestResourceStream(name))
                {
                    foreach (var e in XDocument.Load(stream).Root.Elements())
                    {
                        var key = (string)e.Attribute("name");
                        var kind = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                        if (key == null || kind == null)
                        {
                            continue;
                        }
                        if (kind.EndsWith("array"))
                        {
                            _arrays[key] = e.Elements("item").Select(i => Text(i.Value)).ToArray();
                            kind = "array";
                        }
                        else
                        {
                            _values[kind + "/" + key] = e.Value.Trim();
                            _values.TryAdd((kind + "/" + key).ToLowerInvariant(), e.Value.Trim());
                        }
                        Id(kind, key);
                    }
                }
            }
        }

        static void AddConstants(Type resource, string prefix)
        {
            foreach (var nested in resource.GetNestedTypes())
            {
                var kind = prefix + (KindNames.TryGetValue(nested.Name, out var k) ? k : nested.Name.ToLowerInvariant());
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var id = (int)field.GetValue(null);
                    _ids[kind + "/" + field.Name] = id;
                    _ids.TryAdd(kind + "/" + field.Name.ToLowerInvariant(), id);
                    _names[id] = kind + "/" + field.Name;
                }
            }
        }

        static string Normalize(string logicalName) => logicalName.Replace('\\', '/').ToLowerInvariant();

        static void EnsureLoaded()
        {
            if (_ids == null)
            {
                var app = App;
                if (_ids == null)
                {
                    Load();
                }
            }
        }

        // The id of a resource ("layout", "view_main"), by its exact name, else regardless of case; names the Resource
        // class lacks get an id of their own.
        public static int Id(string kind, string name)
        {
            EnsureLoaded();
            var key = kind + "/" + name;
            // Falling back to the lower-cased key lets names match regardless of case; Android
            // resource names match only exactly. Android's getIdentifier also gives 0 for an
            // unknown name, where this hands out a new id.
            if (!_ids.TryGetValue(key, out var id) && !_ids.TryGetValue(key.ToLowerInvariant(), out id))
            {
                id = _nextId++;
                _ids[key] = id;
                _ids.TryAdd(key.ToLowerInvariant(), id);
                _names[id] = key;
            }
            return id;
        }

        // "kind/name" of an id, or null.
        public static string Reference(int id)
        {
            EnsureLoaded();
            return _names.TryGetValue(id, out var reference) ? reference : null;
        }

        public static string Name(int id)
        {
            var reference = Reference(id);
            return reference?.Substring(reference.IndexOf('/') + 1);
        }

        // The id of "@+id/name", "@id/name", "@android:id/name", "@layout/name" ...
        public static int ResolveId(string reference)
        {
            var text = reference.TrimStart('@').Replace("+", "");
            var slash = text.IndexOf('/');
            return Id(text.Substring(0, slash), text.Substring(slash + 1));
        }

        // The value an attribute or resource names: "@string/x" is looked up (and followed), other text is taken as written.
        public static string Resolve(string value)
        {
            EnsureLoaded();
            if (value == null || !value.StartsWith("@") || value.StartsWith("@+"))
            {
                return value == null ? null : Text(value);
            }
            // Of the framework's values only these three colors are known. Any other @android:
            // reference throws NotFoundException unless the app's own values hold it, whereas
            // Android resolves it.
            if (AndroidColors.TryGetValue(value, out var color))
            {
                return color;
            }
            return _values.TryGetValue(value.Substring(1), out var found) || _values.TryGetValue(value.Substring(1).ToLowerInvariant(), out found)
                ? Resolve(found)
                : throw new Android.Content.Res.Resources.NotFoundException(value);
        }

        public static string Value(int id)
        {
            var reference = Reference(id) ?? throw new Android.Content.Res.Resources.NotFoundException("0x" + id.ToString("x"));
            return Resolve("@" + reference);
        }

        public static string[] Array(string name)
        {
            EnsureLoaded();
            return _arrays.TryGetValue(name, out var items) ? items : throw new Android.Content.Res.Resources.NotFoundException("@array/" + name);
        }

        static string Text(string raw)
        {
            var text = raw.Trim();
            if (text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\""))
            {
                text = text.Substring(1, text.Length - 2);
            }
            return text.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        // A dimension such as "16dp", "14sp", "2px" in pixels.
        public static float Dimension(string text, float density)
        {
            var number = new string(text.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            var value = float.Parse(number, CultureInfo.InvariantCulture);
            // Every unit other than px is multiplied by the density alone. Android also applies
            // the user's font scale to sp, and converts pt, in and mm from physical inches.
            return text.EndsWith("px") ? value : value * density;
        }

        // An embedded file of the app by its logical name ("Resources/layout/main.axml", "Assets/Fonts/x.ttf"), or null.
        public static Stream Open(string logicalName)
        {
            var wanted = Normalize(logicalName);
            var name = App?.GetManifestResourceNames().FirstOrDefault(n => Normalize(n) == wanted);
            return name == null ? null : _app.GetManifestResourceStream(name);
        }

        // The XML file of a layout, menu or xml resource, whatever its extension.
        public static XElement Xml(int id)
        {
            var reference = Reference(id) ?? throw new Android.Content.Res.Resources.NotFoundException("0x" + id.ToString("x"));
            var prefix = Normalize("Resources/" + reference + ".");
            var name = App?.GetManifestResourceNames().FirstOrDefault(n => Normalize(n).StartsWith(prefix) && n.IndexOf('.', prefix.Length) < 0);
            if (name == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resources/" + reference);
            }
            using (var stream = _app.GetManifestResourceStream(name))
            {
                return XDocument.Load(stream).Root;
            }
        }
    }

    public static class MimeTypes
    {
        static readonly Dictionary<string, string> ByExtension = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".gpx", "application/gpx+xml" }, { ".xml", "text/xml" }, { ".txt", "text/plain" }, { ".json", "application/json" },
            { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".csv", "text/csv" }
        };

        public static string ForPath(string path)
        {
            return ByExtension.TryGetValue(Path.GetExtension(path ?? ""), out var type) ? type : "application/octet-stream";
        }
    }
}
