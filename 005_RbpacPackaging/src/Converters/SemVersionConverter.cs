/*
 * Lets Newtonsoft.Json read and write a SemVersion as a plain JSON string, using the version's
 * text form both ways.
 */
using Newtonsoft.Json;

using Semver;

namespace Rbpac.Packaging.Converters
{
    public class SemVersionConverter : JsonConverter<SemVersion>
    {
        public override void WriteJson(JsonWriter writer, SemVersion value, JsonSerializer serializer)
        {
            if (value != null)
            {
                writer.WriteValue(value.ToString());
            }
        }

        public override SemVersion ReadJson(JsonReader reader, Type objectType, SemVersion existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.Value is string s)
            {
                // SemVersionStyles.Any accepts loose forms such as a leading "v" or a missing
                // patch number, so "v1.2" parses.
                return SemVersion.Parse(s, SemVersionStyles.Any);
            }

            // Any non-string token, including a JSON null, yields null.
            return default!;
        }
    }
}
