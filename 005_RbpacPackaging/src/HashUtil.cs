using System.Security.Cryptography;

namespace Rbpac.Packaging;

/// <summary>
/// Content hashes stored in the rbspec: SHA-256 as lower-case hex.
/// </summary>
public static class HashUtil
{
    public static async Task<string> HashAsync(Stream stream)
    {
        var hash = await SHA256.HashDataAsync(stream);
        return Convert.ToHexStringLower(hash);
    }
}
