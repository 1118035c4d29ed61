using Rbpac.Packaging.Crypto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RICBox.Services;

public class PublicKeyProvider : IPublicKeyProvider
{
  /// <summary>
  /// Each name maps to a list so several keys can be accepted for one name; only the first entry is
  /// used by GetPublicKey, while GetPublicKeys returns all of them.
  /// </summary>
  private readonly Dictionary<string, List<string>> BuiltInKeys = new()
  {
    {
      RbpkgKeyName,
      [
        "LhYKd3NrhUp2KxLd3ZjUFigG2fjCaI6Q1+Fl72+XDns="
      ]
    }
  };

  public const string RbpkgKeyName = "rbpkg";

  /// <summary> Retrieves the public key of the built-in keys dictionary with the provided name. </summary>
  /// <param name="name"> The name of the public key. </param>
  /// <returns> The public key, or an empty binary array if the key name was not found in the dictionary. </returns>
  public byte[] GetPublicKey(string name)
  {
    // TryGetValue throws on a null name, so callers must pass a non-null name.
    if (BuiltInKeys.TryGetValue(name, out List<string>? publicKeys))
    {
      // First throws if a name is registered with an empty list; every entry must hold at least
      // one key.
      Rbpac.Packaging.Crypto.PublicKeyProvider provider = new(publicKeys.First());
      return provider.GetKey();
    }
    
    // An unknown name yields an empty array rather than null, so callers must check the length
    // before using the key.
    return Array.Empty<byte>();
  }
  
  /// <summary> Retrieves all public keys of the built-in keys dictionary for the provided name. </summary>
  /// <param name="name"> The name of the public keys. </param>
  /// <returns> The list of public keys as binary arrays, or an empty list if the key name was not found in the dictionary. </returns>
  public List<byte[]> GetPublicKeys(string name)
  {
    if (BuiltInKeys.TryGetValue(name, out List<string>? publicKeys))
    {
      return publicKeys.Select(k => new Rbpac.Packaging.Crypto.PublicKeyProvider(k).GetKey()).ToList();
    }

    return [];
  }
}
