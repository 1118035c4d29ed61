using System.Collections.Generic;

namespace RICBox.Services;

/// <summary>
/// Keys are looked up by name, for example RbpkgKeyName, and an unknown name yields an empty result
/// rather than null or an exception.
/// </summary>
public interface IPublicKeyProvider
{
  /// <summary> Retrieves the public key of the built-in keys dictionary with the provided name. </summary>
  /// <param name="name"> The name of the public key. </param>
  /// <returns> The public key, or an empty binary array if the key name was not found in the dictionary. </returns>
  public byte[] GetPublicKey(string name);
  
  /// <summary> Retrieves all public keys of the built-in keys dictionary for the provided name. </summary>
  /// <param name="name"> The name of the public keys. </param>
  /// <returns> The list of public keys as binary arrays, or an empty list if the key name was not found in the dictionary. </returns>
  public List<byte[]> GetPublicKeys(string name);
}
