// Stand-in for the MvvmCross 4 Json plugin (MvvmCross.Plugins.Json): a JSON converter over Newtonsoft.Json.
using System;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using Newtonsoft.Json;

namespace MvvmCross.Plugins.Json
{
    public interface IMvxJsonConverter
    {
        string SerializeObject(object toSerialise);
        object DeserializeObject(Type type, string inputText);
    }

    public class MvxJsonConverter : IMvxJsonConverter
    {
        public string SerializeObject(object toSerialise)
        {
            // This uses default settings; the real converter adds its own, such as writing enums
            // as names.
            return JsonConvert.SerializeObject(toSerialise);
        }

        public object DeserializeObject(Type type, string inputText)
        {
            return JsonConvert.DeserializeObject(inputText, type);
        }
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public void EnsureLoaded()
        {
            Mvx.RegisterSingleton<IMvxJsonConverter>(new MvxJsonConverter());
        }
    }
}
