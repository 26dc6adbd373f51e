using System;
using Newtonsoft.Json;

namespace GarveRex.Portable.Converter.Json
{
    /// <summary>
    /// Reads a boolean that the server may send as null, as text, as a number or malformed: anything that is not
    /// a clear true reads as false. Writes a plain boolean.
    /// </summary>
    public class JsonNullToBooleanConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            bool result;
            switch (reader.TokenType)
            {
                case JsonToken.Boolean:
                    return (bool)reader.Value;
                case JsonToken.String:
                    return bool.TryParse((string)reader.Value, out result) && result;
                case JsonToken.Integer:
                    return Convert.ToInt64(reader.Value) != 0;
                default:
                    reader.Skip();
                    return false;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((bool)value);
        }
    }
}
