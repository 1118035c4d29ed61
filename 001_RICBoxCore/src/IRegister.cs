/*
 * One register's layout: name, offset, size, length, word width and endianness;
 * ValueFromRegisterValues joins raw words into one BigInteger.
 */
namespace RICBox.Core;

using System;
using System.Numerics;

public interface IRegister : IDisposable
{
    BigInteger ValueFromRegisterValues(ulong[] values);
    string CanonicalName { get; }
    int Offset { get; }
    int Size { get; }
    int Length { get; }
    int BytesPerRegister { get; }
    string Endianness { get; }
}
