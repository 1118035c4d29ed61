/*
 * Key source contract; GetKeyBase64 re-encodes whatever GetKey returns as base64.
 */
namespace Rbpac.Packaging.Crypto;

public interface IKeyProvider
{
    byte[] GetKey();

    string GetKeyBase64()
    {
        return Convert.ToBase64String(GetKey());
    }
}
