/*
 * Live bit-set field: its value and limits are BigInteger, and it has a position within a register
 * and a reset value. It also has a settable active flag with a change event, and a diff that
 * SetDiff sets and ClearDiff clears.
 */
namespace RICBox.Core;
using JaldeVia.Core;
using System;
using System.Numerics;

public interface IBitSetLive : IDataFieldLive
{
    event EventHandler? IsActiveChanged;

    void SetDiff(BitSetDiff diff);
    void ClearDiff();

    BigInteger ValueAsType { get; }
    BigInteger MinValue { get; }
    BigInteger MaxValue { get; }
    bool IsActive { get; set; }
    BigInteger Reset { get; }
    string Location { get; }
    int Offset { get; }
    string RegisterCanonicalName { get; }
    int RegisterOffset { get; }
    int RegisterLength { get; }
    bool HasDiff { get; }
    BigInteger DUTValue { get; }
}
