using System.Collections.Immutable;
using System.Diagnostics;
using System.Numerics;
using JaldeVia.Core.Util;
using Python.Runtime;
using Math = JaldeVia.Core.Util.Math;

namespace RICBox.Core;

/// <summary>
/// Memory change away from the reset value.
/// This diff-based representation could end up creating very long change lists,
/// and the lists could need further processing and compression in future
/// to keep the sizes manageable.
/// </summary>
/// <param name="Offset">offset from table base</param>
/// <param name="VmValue">values in VM</param>
/// <param name="DutValue">diff in DUT</param>
/// <param name="MemType">the name of the memory being diffed, if known</param>
[DebuggerDisplay("{ToString()}")]
public record Diff: IDiff
{
    /// <summary>
    /// Leaves both value lists null; it can only be reached from inside the type or through
    /// reflection.
    /// </summary>
    private Diff()
    {
    }

    /// <summary>
    /// Both sequences are copied into new immutable lists, so later changes to the caller's
    /// collections do not reach this diff.
    /// </summary>
    public Diff(int offset, IEnumerable<int> vmValue, IEnumerable<int> dutValue, string? memType = null, string? deviceId = null)
    {
        Offset = offset;
        // DiffCache keys its dictionary on these records, so the equality and hash of these lists
        // decide whether two diffs count as the same entry.
        VmValue = ImmutableList.Create(vmValue.ToArray()).WithValueSemantics();
        DutValue = ImmutableList.Create(dutValue.ToArray()).WithValueSemantics();
        MemType = memType;
        DeviceId = deviceId;

        // Enforce invariants
        if (VmValue.Count != DutValue.Count)
            throw new ArgumentException("vmValue and dutValue must be the same length");
        // The checks run after assignment, so a failing call throws and no instance escapes.
        // Values set later by an object initializer or a with-expression bypass these checks.
        if (VmValue.Count == 0 || DutValue.Count == 0)
            throw new ArgumentException("vmValue and/or dutValue must have at least one element");
    }

    /// <summary>
    /// Each list holds exactly one element, so the equal-length, non-empty rule holds without the
    /// checks of the sequence overload.
    /// </summary>
    public Diff(int offset, int vmValue, int dutValue, string? memType = null, string? deviceId = null)
    {
        Offset = offset;
        VmValue = ImmutableList.Create(vmValue).WithValueSemantics();
        DutValue = ImmutableList.Create(dutValue).WithValueSemantics();
        MemType = memType;
        DeviceId = deviceId;
    }

    /// <summary>
    /// Reads a Python diff: offset, vm_value and dut_value (lists of int), memtype and device_id
    /// (either may be None).
    /// </summary>
    public static Diff FromPyObject(PyObject pyDiff) => new(
        pyDiff.GetAttrAsTAndDispose<int>("offset"),
        pyDiff.GetAttrAsTAndDispose<int[]>("vm_value"),
        pyDiff.GetAttrAsTAndDispose<int[]>("dut_value"),
        pyDiff.GetAttrAsTAndDispose<string?>("memtype"),
        pyDiff.GetAttrAsTAndDispose<string?>("device_id"));

    public int Offset { get; init; }
    public IImmutableList<int> VmValue { get; init; }
    public IImmutableList<int> DutValue { get; init; }
    public string? MemType { get; init; }
    public string? DeviceId { get; init; }

    public override string ToString()
    {
        var sb = new System.Text.StringBuilder();
        // The leading '{' pairs with the literal " }}" at the end. That is a plain string, so both
        // braces are emitted, giving "{Diff { ... }}".
        sb.Append('{');
        sb.Append(nameof(Diff));
        sb.Append(" { ");
        sb.Append($"Offset = 0x");
        sb.Append(Offset.ToString($"X{Math.NumberOfHexDigits(Offset)}"));
        sb.Append(", ");
        sb.Append($"VmValue (hex) = [");
        for (int i = 0; i < VmValue.Count; i++)
        {
            var val = VmValue[i];
            sb.Append(val.ToString($"X{Math.NumberOfHexDigits(val)}"));
            if (i < VmValue.Count - 1)
            {
                sb.Append(' ');
            }
        }
        sb.Append("], ");
        sb.Append($"DutValue (hex) = [");
        for (int i = 0; i < DutValue.Count; i++)
        {
            var val = DutValue[i];
            sb.Append(val.ToString($"X{Math.NumberOfHexDigits(val)}"));
            if (i < DutValue.Count - 1)
            {
                sb.Append(' ');
            }
        }
        sb.Append("], ");
        sb.Append($"MemType = ");
        // A null memory type or device id prints as the text "null".
        sb.Append(MemType ?? "null");
        sb.Append(", ");
        sb.Append($"DeviceId = ");
        sb.Append(DeviceId ?? "null");
        sb.Append(" }}");

        return sb.ToString();
    }
}

/// <summary>
/// A difference at the level of individual fields/bitsets, rather than general memory.
/// </summary>
/// <param name="CanonicalName">The canonical name for the field, eg "BIAS.MAD_DISABLE"</param>
/// <param name="VmValue">The value of the field in the VM</param>
/// <param name="DutValue">The value of the field from the DUT</param>
/// <param name="MemType">The memory space containing the difference, or null if unknown.</param>
[DebuggerDisplay("{ToString()}")]
public record BitSetDiff: IDiff
{
    /// <summary>
    /// Leaves CanonicalName null and both values zero until an initializer sets them.
    /// </summary>
    public BitSetDiff()
    {
    }

    /// <summary>
    /// An int widens to BigInteger without loss, so both overloads build equal records for equal
    /// numbers.
    /// </summary>
    public BitSetDiff(string canonicalName, int vmValue, int dutValue, string? memType = null)
    {
        CanonicalName = canonicalName;
        VmValue = vmValue;
        DutValue = dutValue;
        MemType = memType;
    }

    public BitSetDiff(string canonicalName, BigInteger vmValue, BigInteger dutValue, string? memType = null)
    {
        CanonicalName = canonicalName;
        VmValue = vmValue;
        DutValue = dutValue;
        MemType = memType;
    }

    /// <summary>
    /// Reads a Python bit-set diff: canonical_name, vm_value and dut_value (int), memtype (or None).
    /// </summary>
    public static BitSetDiff FromPyObject(PyObject pyDiff) => new(
        pyDiff.GetAttrAsTAndDispose<string>("canonical_name"),
        pyDiff.GetAttrAsTAndDispose<BigInteger>("vm_value"),
        pyDiff.GetAttrAsTAndDispose<BigInteger>("dut_value"),
        pyDiff.GetAttrAsTAndDispose<string?>("memtype"));

    public string CanonicalName { get; init; }
    public BigInteger VmValue { get; init; }
    public BigInteger DutValue { get; init; }
    public string? MemType { get; init; }

    public override string ToString()
    {
        var sb = new System.Text.StringBuilder();
        // This string is interpolated, so "{{" yields a single brace and the output has the same
        // "{BitSetDiff { ... }}" shape as Diff.
        sb.Append($"{{{nameof(BitSetDiff)} {{ ");
        sb.Append($"Canonical Name = {CanonicalName}, ");
        // The format precision is the value's byte count, used as a minimum digit count. For
        // example, a value taking 2 bytes prints at least 2 hex digits.
        sb.Append($"VmValue = 0x{VmValue.ToString($"X{VmValue.GetByteCount()}")}, ");
        sb.Append($"DutValue = 0x{DutValue.ToString($"X{DutValue.GetByteCount()}")}, ");
        sb.Append($"MemType = {MemType ?? "null"} }}}}");

        return sb.ToString();
    }
}

/// <param name="Diffs">memory diff items</param>
public class DiffsChangedEventArgs(
    IReadOnlyList<Diff> diffs,
    IReadOnlyList<BitSetDiff> bitSetDiffs): EventArgs
{
    /// <summary>
    /// Both lists are kept as given, not copied.
    /// </summary>
    public IReadOnlyList<Diff> Diffs { get; } = diffs;
    public IReadOnlyList<BitSetDiff> BitSetDiffs { get; } = bitSetDiffs;
}
