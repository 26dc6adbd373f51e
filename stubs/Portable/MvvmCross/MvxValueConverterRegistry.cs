// Stand-in for MvvmCross 4 (MvvmCross.Platform.Converters): the registry of named value converters and its filler.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Platform.Converters
{
    public interface IMvxValueConverterLookup
    {
        IMvxValueConverter Find(string converterName);
    }

    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
    }

    public class MvxValueConverterRegistry : IMvxValueConverterLookup, IMvxValueConverterRegistry
    {
        readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public void AddOrOverwrite(string name, IMvxValueConverter converter)
        {
            _converters[name] = converter;
        }

        public IMvxValueConverter Find(string converterName)
        {
            IMvxValueConverter converter;
            _converters.TryGetValue(converterName, out converter);
            return converter;
        }
    }

    public class MvxValueConverterRegistryFiller
    {
        public void FillFrom(IMvxValueConverterRegistry registry, Assembly assembly)
        {
            var types = assembly.GetTypes().Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t)
                && !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var type in types)
            {
                registry.AddOrOverwrite(FindName(type), (IMvxValueConverter)Activator.CreateInstance(type));
            }
        }

        static string FindName(Type type)
        {
            // The real filler also strips a leading Mvx, which this one keeps.
            foreach (var suffix in new[] { "ValueConverter", "Converter" })
            {
                if (type.Name.EndsWith(suffix) && type.Name.Length > suffix.Length)
                {
                    return type.Name.Substring(0, type.Name.Length - suffix.Length);
                }
            }
            return type.Name;
        }
    }
}
