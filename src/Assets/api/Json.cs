using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace CustomPlugins
{
    /// <summary>
    /// JSON text &lt;-&gt; Hashtable / ArrayList / string / bool / long / double
    /// </summary>
    public static class Json
    {
        public static string Encode(object o)
        {
            using (var ms = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(ms))
                {
                    Write(writer, o);
                }
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// 解析失败时返回null
        /// </summary>
        public static object Decode(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (var doc = JsonDocument.Parse(json))
                {
                    return Read(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static void Write(Utf8JsonWriter writer, object o)
        {
            if (o == null)
            {
                writer.WriteNullValue();
            }
            else if (o is string || o is char)
            {
                writer.WriteStringValue(o.ToString());
            }
            else if (o is bool)
            {
                writer.WriteBooleanValue((bool)o);
            }
            else if (o is IDictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry e in (IDictionary)o)
                {
                    writer.WritePropertyName(Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                    Write(writer, e.Value);
                }
                writer.WriteEndObject();
            }
            else if (o is IEnumerable)
            {
                writer.WriteStartArray();
                foreach (object e in (IEnumerable)o)
                {
                    Write(writer, e);
                }
                writer.WriteEndArray();
            }
            else if (o is float || o is double || o is decimal)
            {
                double d = Convert.ToDouble(o, CultureInfo.InvariantCulture);
                if (double.IsNaN(d) || double.IsInfinity(d))
                {
                    writer.WriteNullValue();
                }
                else
                {
                    writer.WriteRawValue(o is float ? ((float)o).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture));
                }
            }
            else if (o is ulong)
            {
                writer.WriteNumberValue((ulong)o);
            }
            else if (o is IConvertible && Type.GetTypeCode(o.GetType()) >= TypeCode.SByte && Type.GetTypeCode(o.GetType()) <= TypeCode.Int64)
            {
                writer.WriteNumberValue(Convert.ToInt64(o, CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteStringValue(o.ToString());
            }
        }

        private static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var ht = new Hashtable();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        ht[p.Name] = Read(p.Value);
                    }
                    return ht;
                case JsonValueKind.Array:
                    var list = new ArrayList();
                    foreach (JsonElement x in e.EnumerateArray())
                    {
                        list.Add(Read(x));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Number:
                    long l;
                    if (e.GetRawText().IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l))
                    {
                        return l;
                    }
                    return e.GetDouble();
                default:
                    return null;
            }
        }
    }
}
