/*
 * Signing contract for packages: sign, detect a signature, verify it and remove it, each offered
 * for streams and for file paths. Signing takes a private key provider and verification takes a
 * public one.
 */
using Rbpac.Packaging.Crypto;

namespace Rbpac.Packaging
{
    public interface IPackageSigner
    {
        Task SignAsync(Stream unsignedStream, Stream signedStream, IPrivateKeyProvider keyProvider);

        Task SignAsync(string unsignedFilename, string outputPath, IPrivateKeyProvider keyProvider);

        bool IsSigned(Stream packageStream);

        bool IsSigned(string packageFilename);

        Task<bool> VerifyAsync(Stream signedStream, IPublicKeyProvider keyProvider);

        Task<bool> VerifyAsync(string packageFilename, IPublicKeyProvider keyProvider);

        Task UnsignAsync(Stream signedStream, Stream unsignedStream);

        Task UnsignAsync(string signedPackageFilename, string outputPath);
    }
}
