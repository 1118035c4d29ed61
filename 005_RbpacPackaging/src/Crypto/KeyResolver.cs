using System.IO.Abstractions;

namespace Rbpac.Packaging.Crypto;

public class KeyResolver
{
    private readonly IFileSystem _fs;

    public KeyResolver(IFileSystem fs)
    {
        _fs = fs;
    }

    public KeyResolver() : this(new FileSystem()) { }
    
    /// <summary>
    /// Precedence is the explicit key, then the key file, then RBPKG_PRIVATE_KEY. A named key file that
    /// cannot be read as a base64 key throws.
    /// </summary>
    public async Task<IPrivateKeyProvider> ResolvePrivateKeyProviderAsync(string? key, string? keyFilename)
    {
        if (!string.IsNullOrWhiteSpace(key))
        {
            return new PrivateKeyProvider(key);
        }
        
        if (!string.IsNullOrWhiteSpace(keyFilename))
        {
            var fileKey = await _fs.File.ReadAllTextAsync(keyFilename);
            // Trim drops surrounding whitespace such as a trailing newline, which would break
            // base64 decoding.
            return new PrivateKeyProvider(fileKey.Trim());
        }

        return new EnvironmentPrivateKeyProvider();
    }

    /// <summary>
    /// Same precedence as the private key, falling back to RBPKG_PUBLIC_KEY.
    /// </summary>
    public async Task<IPublicKeyProvider> ResolvePublicKeyProviderAsync(string? key, string? keyFilename)
    {
        if (!string.IsNullOrWhiteSpace(key)) {
            return new PublicKeyProvider(key);
        }
        
        if (!string.IsNullOrWhiteSpace(keyFilename)) {
            var fileKey = await _fs.File.ReadAllTextAsync(keyFilename);
            return new PublicKeyProvider(fileKey.Trim());
        }

        return new EnvironmentPublicKeyProvider();
    }
}
