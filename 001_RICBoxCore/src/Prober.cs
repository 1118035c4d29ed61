/*
 * Imports the Python prober module when constructed and exposes one call that turns a probed
 * device plus a target device into connection settings. The attached device is converted to Python
 * according to its runtime type, and then the module-level function is called. A None result is
 * logged as an error and returned as null.
 */
using Python.Runtime;
using JaldeVia.Core.Python;
using RICBox.Core.Converters;
using System;

namespace RICBox.Core
{
    /// <summary>
    /// Holds the module object ixtenor.io.prober itself rather than an instance, so methods are
    /// called at module level.
    /// </summary>
    public class Prober : PythonObjectContainer
    {
        private static NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

        public Prober()
        {
            // This imports the prober object and returns it in Python.
            PythonObject = Env.Invoke(scope =>
                {
                    // The import must run first so that the following Eval can resolve the dotted
                    // name.
                    scope.Exec("import ixtenor.io.prober");
                    return scope.Eval("ixtenor.io.prober");
                });
        }

        public IConnectionSettings? ConnectionSettingsFromFoundDevice(AttachedDevice attachedDevice, IDevice device)
        {
            // A null attachedDevice reaches the last switch arm and throws
            // InvalidOperationException.
            return Invoke(() =>
            {
                using PyObject attachedDev = attachedDevice switch
                {
                    AttachedI2cDevice attachedI2cDevice => attachedI2cDevice.ToPython(),
                    _ when attachedDevice != null => attachedDevice.ToPython(),
                    _ => throw new InvalidOperationException("unhandled attached device type: " + attachedDevice?.GetType().FullName)
                };

                // The target device is passed as the PythonObject of the Device wrapper, obtained
                // by casting the interface.
                PyObject pythonResult = PythonObject.InvokeMethod(
                    "connection_settings_from_found_device", attachedDev, (device as Device)!.PythonObject);

                if (!pythonResult.IsNone())
                {
                    return ConnectionSettings.New(pythonResult);
                }
                _logger.Error($"unable to create device settings from attached device: {attachedDevice}");
                return null;
            });
        }
    }
}
