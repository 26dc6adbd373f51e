using System;
using Newtonsoft.Json;

namespace GarveRex.Portable.Converter.Json
{
    /// <summary>
    /// Reads a boolean that the server may send as null: null reads as false. Writes a plain boolean.
    /// </summary>
    public class JsonNullToBooleanConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.Boolean && (bool)reader.Value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((bool)value);
        }
    }
}
