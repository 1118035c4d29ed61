/*
 * Marks a key as public; GetPublicKey simply forwards to GetKey.
 */
namespace Rbpac.Packaging.Crypto;

public interface IPublicKeyProvider : IKeyProvider
{
    byte[] GetPublicKey() => GetKey();
}
