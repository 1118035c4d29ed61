/*
 * Marks a key as private; GetPrivateKey simply forwards to GetKey.
 */
namespace Rbpac.Packaging.Crypto;

public interface IPrivateKeyProvider : IKeyProvider
{
    byte[] GetPrivateKey() => GetKey();
}
