using System.ComponentModel;
using System.Reflection;
using Python.Runtime;

namespace RICBox.Core;

internal static class Extensions
{
    /// <summary>
    /// The text of the enum value's [Description], or its name when it has none.
    /// </summary>
    public static string ToDescription(this Enum value)
        => value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();

    /// <summary>
    /// The boxed value as T, or T's default when it holds no T (null included).
    /// </summary>
    public static T As<T>(this object? value) => value is T t ? t : default!;

    /// <summary>
    /// Lets foreach walk a Python iterable, as pythonnet 2's PyObject did.
    /// </summary>
    public static IEnumerator<PyObject> GetEnumerator(this PyObject pyObject) => PyIter.GetIter(pyObject);
}
