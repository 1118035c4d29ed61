namespace JaldeVia.Core.Python;

public static class TwosComplementExtensions
{
    /// <summary>
    /// True when little-endian two's-complement bytes (as BigInteger.ToByteArray gives) hold a
    /// negative number, i.e. the top bit of the last byte is set.
    /// </summary>
    public static bool IsNegativeTwosComplement(this byte[] bytes)
        => bytes.Length > 0 && (bytes[^1] & 0x80) != 0;
}
