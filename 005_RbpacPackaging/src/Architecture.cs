/*
 * Host architecture values. Both the Newtonsoft and System.Text.Json converters serialize a member
 * as its name, such as "x86", rather than its number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.Text.Json.Serialization;

namespace Rbpac.Packaging
{
    /// <summary>
    /// Architecture of host
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
    public enum Architecture
    {
        x64 = 0,
        x86 = 1
    }
}
