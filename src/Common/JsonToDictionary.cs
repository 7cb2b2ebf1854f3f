/*
 * Turns JSON text into objects. When the requested type is exactly Dictionary<string, object>, it
 * walks a JsonDocument and builds nested dictionaries, ArrayLists and primitive values itself. Any
 * other type goes to System.Text.Json with shared options.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Common
{
    public static class JsonToDictionary
    {
        /// <summary>
        /// With these options, public fields bind because IncludeFields is set, key case is
        /// ignored, and quoted numbers such as "12" are accepted for numeric members.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            IncludeFields = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString
        };

        /// <summary>
        /// JSON 转对象: 未指定类型时对象为 Dictionary&lt;string, object&gt;, 数组为 ArrayList
        /// </summary>
        public static T JSONToObject<T>(string Json)
        {
            // Only this exact type takes the manual path; asking for object or ArrayList goes to
            // the serializer instead.
            if (typeof(T) == typeof(Dictionary<string, object>))
            {
                using (JsonDocument document = JsonDocument.Parse(Json))
                {
                    // Conversion finishes inside the using block because JsonElement values become
                    // unusable once the document is disposed.
                    return (T)ToObject(document.RootElement);
                }
            }
            return JsonSerializer.Deserialize<T>(Json, Options);
        }

        private static object ToObject(JsonElement Element)
        {
            switch (Element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    foreach (JsonProperty property in Element.EnumerateObject())
                    {
                        // If a key repeats, the last value wins, because the indexer overwrites.
                        dic[property.Name] = ToObject(property.Value);
                    }
                    return dic;
                case JsonValueKind.Array:
                    ArrayList list = new ArrayList();
                    foreach (JsonElement item in Element.EnumerateArray())
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return Element.GetString();
                case JsonValueKind.Number:
                    // The smallest fitting type wins: 5 gives int, 3000000000 gives long, and 1.5
                    // gives decimal. A number beyond decimal range throws FormatException.
                    if (Element.TryGetInt32(out int i)) return i;
                    if (Element.TryGetInt64(out long l)) return l;
                    return Element.GetDecimal();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                // JSON null and any other kind map to null.
                default:
                    return null;
            }
        }
    }
}
