/*
 * Word width for the register view: OneByte is 0 and TwoByte is 1.
 */
namespace RICBox.Core;

public enum RegisterViewWordSize
{
    OneByte = 0,
    TwoByte = 1,
}
