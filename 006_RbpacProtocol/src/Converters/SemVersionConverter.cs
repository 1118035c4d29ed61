/*
 * Converts SemVersion to and from JSON strings. Reading accepts any Semver style and yields null
 * instead of throwing when the text does not parse; writing emits the version's ToString text.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Semver;

namespace Rbpac.Protocol.Converters;

public class SemVersionConverter : JsonConverter<SemVersion>
{
    public override SemVersion? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return SemVersion.TryParse(reader.GetString()!, SemVersionStyles.Any, out var version) ? version : null;
    }

    public override void Write(Utf8JsonWriter writer, SemVersion value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString());
    }
}
