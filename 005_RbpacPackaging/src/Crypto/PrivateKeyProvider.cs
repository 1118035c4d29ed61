/*
 * Private-key provider backed by a fixed key given as base64 text or bytes.
 */
namespace Rbpac.Packaging.Crypto;

public class PrivateKeyProvider : KeyProvider, IPrivateKeyProvider
{
    public PrivateKeyProvider(string key) 
        : base(key)
    {
    }

    public PrivateKeyProvider(byte[] key) 
        : base(key)
    { }
}
