/*
 * Lets Newtonsoft.Json store a tag array as one comma-separated JSON string and read it back into
 * an array.
 */
using Newtonsoft.Json;

namespace Rbpac.Packaging.Converters
{
    public class TagConverter : JsonConverter<string[]>
    {
        public override void WriteJson(JsonWriter writer, string[] value, JsonSerializer serializer)
        {
            if (value is string[] s)
            {
                // The tags ["a","b"] are written as "a, b". ReadJson trims after splitting, so the
                // added space does not become part of a tag.
                writer.WriteValue(string.Join(", ", s));
            }
        }

        public override string[] ReadJson(JsonReader reader, Type objectType, string[]? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.Value is string s)
            {
                // Blank text gives an empty array rather than one empty tag.
                if (string.IsNullOrWhiteSpace(s))
                {
                    return [];
                }

                // " a ,b" gives ["a","b"], but "a,,b" keeps an empty middle entry.
                return s.Split(",").Select(x => x.Trim()).ToArray();
            }
            return [];
        }
    }
}
