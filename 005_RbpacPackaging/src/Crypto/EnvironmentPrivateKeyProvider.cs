/*
 * Reads the private key on each call from the RBPKG_PRIVATE_KEY environment variable as base64;
 * unset or empty throws RbpkgException, malformed base64 throws FormatException.
 */
namespace Rbpac.Packaging.Crypto;

public class EnvironmentPrivateKeyProvider : IPrivateKeyProvider
{
    public static readonly string EnvVar = "RBPKG_PRIVATE_KEY";

    public byte[] GetKey()
    {
        var key = Environment.GetEnvironmentVariable(EnvVar);
        
        if (string.IsNullOrEmpty(key)) {
            throw new RbpkgException(EnvVar + " not found in environmental variables, unable to get private key");
        }

        return Convert.FromBase64String(key);
    }
}
