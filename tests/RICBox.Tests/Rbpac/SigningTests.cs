/*
 * Signs packages in place with fresh Ed25519 key pairs and checks that verification returns
 * exactly the packages that fail. A package fails when it was signed with a key that is not in the
 * list, when its bytes were changed after signing, or when its signature was removed. A signed
 * package must still read as a normal package. KeyResolver must throw when a named key file is
 * missing or does not hold base64 text.
 */
using Xunit;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Rbpac.Packaging;
using Rbpac.Packaging.Crypto;

namespace RICBox.Tests.Rbpac;

public class SigningTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("rbpac-sign").FullName;
    private readonly PackageSigner _signer = new();

    public void Dispose() => Directory.Delete(_dir, true);

    private static (PrivateKeyProvider Private, PublicKeyProvider Public) NewKeyPair()
    {
        // Every call creates a new random key, so two pairs never match; both providers get the
        // raw encoded key bytes.
        var key = new Ed25519PrivateKeyParameters(new SecureRandom());
        return (new PrivateKeyProvider(key.GetEncoded()), new PublicKeyProvider(key.GeneratePublicKey().GetEncoded()));
    }

    private async Task<string> SignedPackageAsync(PrivateKeyProvider key)
    {
        var path = await TestPackages.PackAsync(_dir, "tools");
        // The same path is given as input and output, so the package is signed in place.
        await _signer.SignAsync(path, path, key);
        return path;
    }

    [Fact]
    public async Task SignedPackage_VerifiesWithItsKey_AndStillReadsAsPackage()
    {
        var (privateKey, publicKey) = NewKeyPair();
        var path = await SignedPackageAsync(privateKey);

        Assert.True(_signer.IsSigned(path));
        // Verification passes if any key in the list matches, even when an unrelated key comes
        // first; an empty result means no package failed.
        Assert.Empty(await _signer.VerifyPackagesAsync([path], [NewKeyPair().Public, publicKey]));
        Assert.Equal("tools", (await new PackageReader().GetRbspecAsync(path, default)).Metadata.Id);
    }

    [Theory]
    [InlineData("other key")]
    [InlineData("tampered")]
    [InlineData("unsigned")]
    public async Task Verify_ReturnsThePackagesThatFail(string fault)
    {
        var (privateKey, publicKey) = NewKeyPair();
        var path = await SignedPackageAsync(privateKey);
        switch (fault) {
            case "other key":
                publicKey = NewKeyPair().Public;
                break;
            case "tampered":
                var bytes = await File.ReadAllBytesAsync(path);
                // Flips every bit of the middle byte, for example byte 500 of a 1000-byte file, so
                // the signature no longer matches the content.
                bytes[bytes.Length / 2] ^= 0xff;
                await File.WriteAllBytesAsync(path, bytes);
                break;
            case "unsigned":
                await _signer.UnsignAsync(path, path);
                break;
        }

        Assert.Equal([path], await _signer.VerifyPackagesAsync([path], [publicKey]));
    }

    [Fact]
    public async Task KeyResolver_NamedKeyFileThatCannotBeRead_Throws()
    {
        var missing = Path.Combine(_dir, "missing.key");
        var notBase64 = Path.Combine(_dir, "text.key");
        await File.WriteAllTextAsync(notBase64, "not a key");
        var resolver = new KeyResolver();

        // A missing file gives FileNotFoundException; a file of plain text gives FormatException,
        // so key files have to hold base64.
        await Assert.ThrowsAsync<FileNotFoundException>(() => resolver.ResolvePrivateKeyProviderAsync(null, missing));
        await Assert.ThrowsAsync<FormatException>(() => resolver.ResolvePublicKeyProviderAsync(null, notBase64));
    }
}
