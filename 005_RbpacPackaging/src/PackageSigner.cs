using System.Buffers.Binary;
using System.IO.Abstractions;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Rbpac.Packaging.Crypto;

namespace Rbpac.Packaging;

/// <summary>
/// Signs packages with Ed25519 (32-byte public keys; private keys are the 32-byte seed, optionally
/// followed by the public key). The signature covers the unsigned package bytes and is stored as the
/// zip comment, so a signed package still opens as a zip and unsigning gives back the unsigned bytes
/// exactly. The filename overloads take the output file's path.
/// </summary>
public class PackageSigner : IPackageSigner
{
    private const string SignaturePrefix = "rbpkg-ed25519:";
    private const uint EndOfCentralDirectorySignature = 0x06054b50;
    private const int EndOfCentralDirectorySize = 22;

    public PackageSigner(IFileSystem fileSystem)
    {
        _fs = fileSystem;
    }

    public PackageSigner() : this(new FileSystem()) { }

    public async Task SignAsync(Stream unsignedStream, Stream signedStream, IPrivateKeyProvider keyProvider)
    {
        var (unsigned, _) = Split(await ReadAllAsync(unsignedStream)) ?? throw new InvalidDataException("not a package");

        var signer = new Ed25519Signer();
        signer.Init(true, new Ed25519PrivateKeyParameters(keyProvider.GetPrivateKey(), 0));
        signer.BlockUpdate(unsigned, 0, unsigned.Length);
        var comment = Encoding.ASCII.GetBytes(SignaturePrefix + Convert.ToBase64String(signer.GenerateSignature()));

        // The comment length is the last field of the end of central directory record.
        BinaryPrimitives.WriteUInt16LittleEndian(unsigned.AsSpan(unsigned.Length - 2), (ushort)comment.Length);
        await signedStream.WriteAsync(unsigned);
        await signedStream.WriteAsync(comment);
    }

    public async Task SignAsync(string unsignedFilename, string outputPath, IPrivateKeyProvider keyProvider)
    {
        // Read fully first, so the output may replace the input.
        await using var input = new MemoryStream(await _fs.File.ReadAllBytesAsync(unsignedFilename));
        await using var output = _fs.FileStream.Create(outputPath, FileMode.Create, FileAccess.Write);
        await SignAsync(input, output, keyProvider);
    }

    public bool IsSigned(Stream packageStream)
    {
        using var copy = new MemoryStream();
        packageStream.CopyTo(copy);
        return Split(copy.ToArray())?.Signature != null;
    }

    public bool IsSigned(string packageFilename)
    {
        return IsSigned(new MemoryStream(_fs.File.ReadAllBytes(packageFilename)));
    }

    public async Task<bool> VerifyAsync(Stream signedStream, IPublicKeyProvider keyProvider)
    {
        if (Split(await ReadAllAsync(signedStream)) is not ({ } unsigned, { } signature)) {
            return false;
        }

        var verifier = new Ed25519Signer();
        verifier.Init(false, new Ed25519PublicKeyParameters(keyProvider.GetPublicKey()));
        verifier.BlockUpdate(unsigned, 0, unsigned.Length);
        return verifier.VerifySignature(signature);
    }

    public async Task<bool> VerifyAsync(string packageFilename, IPublicKeyProvider keyProvider)
    {
        await using var input = _fs.FileStream.Create(packageFilename, FileMode.Open, FileAccess.Read);
        return await VerifyAsync(input, keyProvider);
    }

    /// <summary>
    /// A package passes when any of the keys verifies it; returns the paths that fail.
    /// </summary>
    public async Task<List<string>> VerifyPackagesAsync(IEnumerable<string> rbpkgPaths, IEnumerable<IPublicKeyProvider> publicKeyProviders)
    {
        var keyProviders = publicKeyProviders.ToList();
        var failed = new List<string>();
        foreach (var path in rbpkgPaths) {
            var verified = false;
            foreach (var keyProvider in keyProviders) {
                if (verified = await VerifyAsync(path, keyProvider)) {
                    break;
                }
            }

            if (!verified) {
                failed.Add(path);
            }
        }

        return failed;
    }

    public async Task UnsignAsync(Stream signedStream, Stream unsignedStream)
    {
        var (unsigned, _) = Split(await ReadAllAsync(signedStream)) ?? throw new InvalidDataException("not a package");
        await unsignedStream.WriteAsync(unsigned);
    }

    public async Task UnsignAsync(string signedPackageFilename, string outputPath)
    {
        await using var input = new MemoryStream(await _fs.File.ReadAllBytesAsync(signedPackageFilename));
        await using var output = _fs.FileStream.Create(outputPath, FileMode.Create, FileAccess.Write);
        await UnsignAsync(input, output);
    }

    /// <summary>
    /// Finds the end of central directory record and splits the package into its bytes without the
    /// zip comment and the signature held in that comment (null if the comment is no signature).
    /// Returns null when the bytes are not a zip.
    /// </summary>
    private static (byte[] Unsigned, byte[]? Signature)? Split(byte[] package)
    {
        var lowest = Math.Max(0, package.Length - EndOfCentralDirectorySize - ushort.MaxValue);
        for (var i = package.Length - EndOfCentralDirectorySize; i >= lowest; i--) {
            var end = i + EndOfCentralDirectorySize;
            if (BinaryPrimitives.ReadUInt32LittleEndian(package.AsSpan(i)) != EndOfCentralDirectorySignature
                || end + BinaryPrimitives.ReadUInt16LittleEndian(package.AsSpan(end - 2)) != package.Length) {
                continue;
            }

            var unsigned = package[..end];
            BinaryPrimitives.WriteUInt16LittleEndian(unsigned.AsSpan(end - 2), 0);
            var comment = Encoding.ASCII.GetString(package, end, package.Length - end);
            var signature = comment.StartsWith(SignaturePrefix, StringComparison.Ordinal)
                ? Convert.FromBase64String(comment[SignaturePrefix.Length..])
                : null;
            return (unsigned, signature);
        }

        return null;
    }

    private static async Task<byte[]> ReadAllAsync(Stream stream)
    {
        using var copy = new MemoryStream();
        await stream.CopyToAsync(copy);
        return copy.ToArray();
    }

    private readonly IFileSystem _fs;
}
