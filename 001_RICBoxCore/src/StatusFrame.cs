using Python.Runtime;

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

    /// <summary>
    /// Reads a poll result: "frames", a dict of register name to a list of (name, value) pairs, and
    /// "timestamp" in POSIX seconds. The caller holds the GIL.
    /// </summary>
    public static StatusFrame FromPython(PyObject pyFrame)
    {
        var frames = new Dictionary<string, IReadOnlyList<(string Name, string Value)>>();
        using var pyFrames = pyFrame.GetAttr("frames");
        using var pyItems = pyFrames.InvokeMethod("items");
        foreach (var pyItem in pyItems)
        {
            using var item = PyTuple.AsTuple(pyItem);
            frames[item[0].As<string>()] = item[1].AsEnumerable<PyObject>()
                .Select(pyPair => { using var pair = PyTuple.AsTuple(pyPair); return (pair[0].As<string>(), pair[1].As<string>()); })
                .ToList();
        }
        return new StatusFrame { Frames = frames, TimeStampUTC = DateTime.UnixEpoch.AddSeconds(pyFrame.GetAttrAsTAndDispose<double>("timestamp")) };
    }
}
