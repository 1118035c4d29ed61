using System.Numerics;
using JaldeVia.Core;

namespace RICBox.Core.ViewModels;

/// <inheritdoc cref="IBitSetLiveVM"/>
public class BitSetLiveVM : DataFieldLiveVM, IBitSetLiveVM
{
    /// <summary>
    /// The cast holds because the only constructor takes an IBitSetLive. Hiding with new leaves
    /// base-class code using the base Field.
    /// </summary>
    protected new IBitSetLive Field => (IBitSetLive)base.Field;

    public BitSetLiveVM(IBitSetLive bitSetLive)
    : base(bitSetLive)
    {
        // Field's event holds a reference to this view model until Cleanup unsubscribes it, so
        // Cleanup must run to release it.
        Field.IsActiveChanged += BitSetLive_IsActiveChanged;
    }

    public override void Cleanup()
    {
        base.Cleanup();
        Field.IsActiveChanged -= BitSetLive_IsActiveChanged;
    }

    /// <summary>
    /// The notification is raised through the UI dispatcher, not on the thread that raised
    /// IsActiveChanged.
    /// </summary>
    void BitSetLive_IsActiveChanged(object? sender, EventArgs e) =>
        Ui.Dispatcher.RunOnUiAsync(() =>
        {
            RaisePropertyChanged(() => IsActive);
        });

    /// <inheritdoc/>
    public void SetDiff(BitSetDiff diff)
    {
        Field.SetDiff(diff);

        // Raised after Field changes, so bindings read the new diff state.
        RaisePropertyChanged(() => HasDiff);
        RaisePropertyChanged(() => DUTValue);
    }

    /// <inheritdoc/>
    public void ClearDiff()
    {
        Field.ClearDiff();

        RaisePropertyChanged(() => HasDiff);
        RaisePropertyChanged(() => DUTValue);
    }

    /// <inheritdoc/>
    public override void Refresh()
    {
        base.Refresh();

        // Ensure that any changed BitSetLive data is propogated automatically
        RaisePropertyChanged(() => HasDiff);
        RaisePropertyChanged(() => DUTValue);
        RaisePropertyChanged(() => IsActive);
    }

    // This is overriden here to handle setting without needing to write
    // `Locker.DoOnceNothingRunning` every time
    public new BigInteger ValueAsType { get => Field.ValueAsType; set
    {
        // Writes made while the option list is being rebuilt are dropped without touching the
        // field. This property hides the base one, so writes through a DataFieldLiveVM reference
        // use the base setter instead.
        if (IsUpdatingOptionList)
            return;

        SetAndLock(value);
    }}

    /// <summary>
    /// The minimum integer value that this field can contain.
    /// </summary>
    public BigInteger MinValue => Field.MinValue;

    /// <summary>
    /// The maximum integer value that this field can contain.
    /// </summary>
    public BigInteger MaxValue => Field.MaxValue;

    /// <summary>
    /// Whether or not this field is active in a configuration file.
    /// </summary>
    public bool IsActive { get => Field.IsActive; set => Field.IsActive = value; }

    /// <summary>
    /// The value that this field resets to on generation of the struct.
    /// </summary>
    public BigInteger Reset => Field.Reset;

    public string Location => Field.Location;
    public int Offset => Field.Offset;
    public string RegisterCanonicalName => Field.RegisterCanonicalName;
    public int RegisterOffset => Field.RegisterOffset;
    public int RegisterLength => Field.RegisterLength;

    /// <summary>
    /// Whether or not the field in the DUT is different from that in the VM.
    /// </summary>
    public bool HasDiff => Field.HasDiff;

    /// <summary>
    /// The value that was found in the DUT when the diff was generated.
    /// </summary>
    public BigInteger DUTValue => Field.DUTValue;
}
