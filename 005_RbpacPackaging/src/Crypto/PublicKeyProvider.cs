/*
 * Public-key provider backed by a fixed key given as base64 text or bytes.
 */
namespace Rbpac.Packaging.Crypto;

public class PublicKeyProvider : KeyProvider, IPublicKeyProvider
{
    public PublicKeyProvider(string key) 
        : base(key)
    {
    }

    public PublicKeyProvider(byte[] key) 
        : base(key)
    { }
}
