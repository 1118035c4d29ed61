/*
 * Reads and writes register values as BigIntegers by offset or register name, each call taking an
 * optional memory name.
 */
namespace RICBox.Core;

using System.Numerics;

public interface IRegisterProgrammer
{
    /// <summary>
    /// Takes a start offset and a count and returns an array of BigIntegers.
    /// </summary>
    BigInteger[] Read(int offset, int length, string? memoryName = null);
    void Write(BigInteger value, string register, string? memoryName = null);
    void Write(BigInteger value, int offset, string? memoryName = null);
    BigInteger[] ReadOffsetAndCopyToVirtual(int offset, int length, string? memoryName = null);
    BigInteger ReadRegisterAndCopyToVirtual(string canonicalName);
}
