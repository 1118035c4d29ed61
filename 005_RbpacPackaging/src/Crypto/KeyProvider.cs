/*
 * Holds a fixed key, decoded once from base64 or taken as given bytes; GetKey returns that same
 * array.
 */
namespace Rbpac.Packaging.Crypto;

public abstract class KeyProvider : IKeyProvider
{
    public KeyProvider(string key)
    {
        _key = Convert.FromBase64String(key);
    }
    
    public KeyProvider(byte[] key)
    {
        _key = key;
    }
    
    public byte[] GetKey()
    {
        return _key;
    }

    private readonly byte[] _key;
}
