/*
 * Holds a product's family, part number, hardware revision and extra key/value settings, with
 * value equality and a comma-separated text form. Equality compares the three identifiers and
 * Extra contents but ignores PyenvPath and BypassProductKeys; the hash uses only family, part
 * number and Extra's count.
 */
using System.Text;
using JaldeVia.Core.Python;

namespace JaldeVia.Core.Plugins;

public class ProductPluginConfig : IEquatable<ProductPluginConfig>, IHavePyenvPath
{
    public ProductPluginConfig()
        : this(null, null, null, null)
    {
    }

    public ProductPluginConfig(string? productFamily, string? partNumber, string? hardwareRevision,
        Dictionary<string, object>? extra = null)
    {
        ProductFamily = productFamily;
        PartNumber = partNumber;
        HardwareRevision = hardwareRevision;
        // A null extra becomes an empty dictionary, so Extra starts non-null.
        Extra = extra ?? [];
    }

    public string? ProductFamily { get; set; }
    public string? PartNumber { get; set; }
    public string? HardwareRevision { get; set; }
    public string? PyenvPath { get; set; }
    public bool BypassProductKeys { get; set; }
    public Dictionary<string, object> Extra { get; set; }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append($"{nameof(ProductFamily)}={ProductFamily},");
        sb.Append($"{nameof(PartNumber)}={PartNumber},");
        sb.Append($"{nameof(HardwareRevision)}={HardwareRevision}");
        // Extra entries follow only when present; family A, part B, revision C and extra X=1 give
        // "ProductFamily=A,PartNumber=B,HardwareRevision=C,X=1".
        if (Extra.Count != 0)
        {
            sb.Append(',');
            sb.Append(string.Join(',', Extra.Select(x => $"{x.Key}={x.Value}")));
        }

        return sb.ToString();
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as ProductPluginConfig);
    }

    public bool Equals(ProductPluginConfig? other)
    {
        return other != null
               && ProductFamily == other.ProductFamily
               && PartNumber == other.PartNumber
               && HardwareRevision == other.HardwareRevision
               && Extra.ContentEquals(other.Extra);
    }

    public override int GetHashCode()
    {
        // HardwareRevision and Extra's contents are left out here though Equals checks them.
        return HashCode.Combine(ProductFamily, PartNumber, Extra?.Count ?? 0);
    }

    public static bool operator ==(ProductPluginConfig left, ProductPluginConfig right)
    {
        // The default comparer settles null operands first, so two nulls compare equal.
        return EqualityComparer<ProductPluginConfig>.Default.Equals(left, right);
    }

    public static bool operator !=(ProductPluginConfig left, ProductPluginConfig right)
    {
        return !(left == right);
    }
}
