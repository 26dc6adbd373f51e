// Stand-in for the Azure Mobile Apps client's serializer: table names from [DataTable], the system properties
// id, createdAt, updatedAt, version and deleted, and JSON read with its dates left as text.
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>
    /// Converts between app objects and JSON through one shared Settings, whose resolver renames
    /// the createdAt, updatedAt and id members and whose DateParseHandling.None keeps dates as
    /// text. ToJson serializes to a string and reparses it with the same settings, so dates come
    /// back as text rather than as DateTime values. ToItem and SetId use the Serializer built from
    /// those settings.
    /// </summary>
    static class MobileServiceSerializer
    {
        public const string Id = "id";
        public const string UpdatedAt = "updatedAt";
        public const string Deleted = "deleted";
        const string CreatedAt = "createdAt";
        static readonly string[] SystemColumns = { CreatedAt, UpdatedAt, MobileServiceSystemColumns.Version, Deleted };

        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new SystemPropertyResolver(),
            DateParseHandling = DateParseHandling.None
        };

        public static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        public static string GetTableName(Type type)
        {
            return type.GetTypeInfo().GetCustomAttribute<DataTableAttribute>()?.Name ?? type.Name;
        }

        public static JToken Parse(string json)
        {
            return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<JToken>(json, Settings);
        }

        public static JObject ToJson(object item)
        {
            return (JObject)Parse(JsonConvert.SerializeObject(item, Settings));
        }

        public static T ToItem<T>(JObject json)
        {
            return json.ToObject<T>(Serializer);
        }

        public static string GetId(JObject item)
        {
            return (string)item[Id];
        }

        public static void SetId(object instance, string id)
        {
            var contract = (JsonObjectContract)Serializer.ContractResolver.ResolveContract(instance.GetType());
            contract.Properties.GetClosestMatchProperty(Id)?.ValueProvider.SetValue(instance, id);
        }

        // The item as the server takes it: its id and own properties, the server keeps the system columns.
        public static JObject WithoutSystemColumns(JObject item)
        {
            var copy = (JObject)item.DeepClone();
            foreach (var name in SystemColumns)
            {
                copy.Remove(name);
            }
            return copy;
        }

        class SystemPropertyResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member.GetCustomAttribute<CreatedAtAttribute>() != null)
                {
                    property.PropertyName = CreatedAt;
                }
                else if (member.GetCustomAttribute<UpdatedAtAttribute>() != null)
                {
                    property.PropertyName = UpdatedAt;
                }
                else if (string.Equals(property.PropertyName, Id, StringComparison.OrdinalIgnoreCase))
                {
                    property.PropertyName = Id;
                }
                return property;
            }
        }
    }
}
