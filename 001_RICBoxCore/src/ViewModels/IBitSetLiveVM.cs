/*
 * View-model form of a live bit-set field that raises PropertyChanged; it repeats IBitSetLive's
 * position, reset, diff and limit members but makes ValueAsType settable.
 */
namespace RICBox.Core.ViewModels;
using RICBox.Core;
using System.ComponentModel;
using System.Numerics;

public interface IBitSetLiveVM : IDataFieldLiveVM, INotifyPropertyChanged
{
    void SetDiff(BitSetDiff diff);
    void ClearDiff();

    BigInteger ValueAsType { get; set; }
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
