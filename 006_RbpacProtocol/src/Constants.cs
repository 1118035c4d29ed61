/*
 * Holds the API key header name and a default service base address.
 */
namespace Rbpac.Protocol
{
    public static class Constants
    {
        public static readonly string ApiKeyHeader = "X-Rbpac-ApiKey";
        public static readonly string DefaultRbpacUrl = "https://rbpac.example/api/v1/";
    }
}
