namespace RICBox.Core;

/// <summary>
/// A collection of frames which represent all of the bits and fields in all of the registers
/// </summary>
public class StatusFrame
{
    /// <summary>
    /// A series of frames that hold name/value pairs. Each key is a register (e.g., REGISTER_00). The value is a list of tuples which represents the name and value of each field / bit in the register.
    /// </summary>
    public IReadOnlyDictionary<string, IReadOnlyList<(string Name, string Value)>> Frames { get; set; }

    /// <summary>
    /// The UTC time the frames were created
    /// </summary>
    public DateTime TimeStampUTC { get; set; }
}
