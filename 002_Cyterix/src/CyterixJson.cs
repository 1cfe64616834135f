/*
 * Parses JSON text with LitJson's JsonMapper.ToObject, then converts the JsonData tree recursively
 * into plain collections: objects become Hashtable, arrays become ArrayList, and every number,
 * whether int, long or double, becomes double.
 */
using System.Collections;
using LitJson;

namespace CyterixJson
{
    /// <summary>
    /// JSON text to Hashtable (objects), ArrayList (arrays), string, double (numbers), bool and
    /// null, read with LitJson.
    /// </summary>
    public static class JSON
    {
        /// <summary>
        /// Null when json is not valid JSON.
        /// </summary>
        public static object JsonDecode(string json)
        {
            if (json == null)
                return null;

            try
            {
                // Only JsonException is caught; any other exception from parsing or conversion
                // reaches the caller.
                return ToValue(JsonMapper.ToObject(json));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object ToValue(JsonData data)
        {
            if (data == null)
                return null;

            if (data.IsObject)
            {
                Hashtable table = new Hashtable();
                foreach (string key in data.Keys)
                {
                    table[key] = ToValue(data[key]);
                }
                return table;
            }
            if (data.IsArray)
            {
                ArrayList list = new ArrayList();
                for (int i = 0; i < data.Count; i++)
                {
                    list.Add(ToValue(data[i]));
                }
                return list;
            }
            if (data.IsString)
                return (string)data;
            if (data.IsBoolean)
                return (bool)data;
            // Integers widen to double, so 3 comes back as 3.0, and a long above 2^53 can lose
            // precision.
            if (data.IsInt)
                return (double)(int)data;
            if (data.IsLong)
                return (double)(long)data;
            if (data.IsDouble)
                return (double)data;
            // Any other kind of JsonData becomes null.
            return null;
        }
    }
}
