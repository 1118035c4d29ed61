/*
 * Holds one shared Newtonsoft.Json settings instance, built once at type initialization, for
 * serializing the application's data.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace JaldeVia.Core.IO
{
    public static class JsonSerializerUtil
    {
        public static JsonSerializerSettings DefaultSettings { get; } = CreateSettings();

        private static JsonSerializerSettings CreateSettings()
        {
            // VersionConverter writes System.Version as a string such as "1.2.3" instead of an
            // object of its parts.
            List<JsonConverter> converters = new List<JsonConverter>
            {
                new VersionConverter(),
            };

            // Nulls are omitted, unknown JSON members are ignored, NaN and Infinity are written as
            // strings, and Auto adds $type only where the runtime type differs from the declared
            // one.
            return new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                FloatFormatHandling = FloatFormatHandling.String,
                FloatParseHandling = FloatParseHandling.Double,
                Formatting = Formatting.Indented,
                TypeNameHandling = TypeNameHandling.Auto,
                Converters = converters
            };
        }
    }
}
