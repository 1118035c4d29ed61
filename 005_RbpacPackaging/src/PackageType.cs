using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.Text.Json.Serialization;

namespace Rbpac.Packaging
{
    /// <summary>
    /// The output package type
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
    public enum PackageType
    {
        /// <summary>
        /// Just a zip of all the files
        /// </summary>
        Files,
        /// <summary>
        /// An installer given the content.
        /// </summary>
        Installer
    }
}
