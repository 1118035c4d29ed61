/*
 * Kinds of value a data field holds; Unknown is zero, the default.
 */
namespace RICBox.Core;
public enum DataFieldValueType
{
    Unknown,
    UnsignedInt,
    String,
    Decimal,
    Bool,
    Frequency,
    SignedInt,
    Time,
}
