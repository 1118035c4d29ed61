using System.Text.RegularExpressions;
using Python.Runtime;

namespace RICBox.Core.Converters;

/// <summary>
/// Hands connection settings and attached devices to Python as plain dicts rather than CLR
/// proxies, and reads settings back from such a dict. Property names become snake_case keys and
/// enums travel as ints. Connection settings take the form {"adapter": a ConnectionSettings adapter
/// name, "protocol": Protocol or None, "adapter_settings": {...}, "protocol_settings": {...} or None}.
/// Callers hold the GIL.
/// </summary>
public static class PythonSettingsConverter
{
    public static PyObject ToPython(this IConnectionSettings settings)
    {
        var adapter = ConnectionSettings.AdapterNames.First(name => AdapterSettings.New(name)!.GetType() == settings.AdapterSettings.GetType());
        Protocol? protocol = settings.ProtocolSettings is null
            ? null
            : Enum.GetValues<Protocol>().First(p => ProtocolSettings.New(p)?.GetType() == settings.ProtocolSettings.GetType());
        var pySettings = new PyDict();
        pySettings["adapter"] = new PyString(adapter);
        pySettings["protocol"] = protocol is null ? PyObject.None : new PyInt((int)protocol);
        pySettings["adapter_settings"] = ToPyDict(settings.AdapterSettings);
        pySettings["protocol_settings"] = settings.ProtocolSettings is null ? PyObject.None : ToPyDict(settings.ProtocolSettings);
        return pySettings;
    }

    public static PyObject ToPython(this AttachedDevice attachedDevice) => ToPyDict(attachedDevice);

    /// <summary>
    /// Null when the adapter and protocol name no settings type that ConnectionSettings.New knows.
    /// </summary>
    public static IConnectionSettings? FromPython(PyObject pySettings)
    {
        using var pyAdapter = pySettings["adapter"];
        using var pyProtocol = pySettings["protocol"];
        var settings = ConnectionSettings.New(pyAdapter.As<string>(), pyProtocol.IsNone() ? default : (Protocol)pyProtocol.As<int>());
        if (settings is null)
        {
            return null;
        }
        using var pyAdapterSettings = pySettings["adapter_settings"];
        Fill(settings.AdapterSettings, pyAdapterSettings);
        if (settings.ProtocolSettings is not null)
        {
            using var pyProtocolSettings = pySettings["protocol_settings"];
            Fill(settings.ProtocolSettings, pyProtocolSettings);
        }
        return settings;
    }

    private static PyDict ToPyDict(object record)
    {
        var pyDict = new PyDict();
        foreach (var property in record.GetType().GetProperties())
        {
            var value = property.GetValue(record);
            pyDict[SnakeCase(property.Name)] = value is Enum ? new PyInt(Convert.ToInt64(value)) : value.ToPython();
        }
        return pyDict;
    }

    /// <summary>
    /// Keys missing from the dict leave the record's defaults in place.
    /// </summary>
    private static void Fill(object record, PyObject pyDict)
    {
        foreach (var property in record.GetType().GetProperties().Where(p => p.CanWrite))
        {
            using var key = new PyString(SnakeCase(property.Name));
            if (!pyDict.InvokeMethodAsTAndDispose<bool>("__contains__", key))
            {
                continue;
            }
            using var pyValue = pyDict[key];
            property.SetValue(record, property.PropertyType.IsEnum
                ? Enum.ToObject(property.PropertyType, pyValue.As<long>())
                : pyValue.AsManagedObject(property.PropertyType));
        }
    }

    private static string SnakeCase(string name) => Regex.Replace(name, "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant();
}
