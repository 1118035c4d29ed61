/*
 * Base wrapper for a Python product object, which subclasses create through CreateProduct. The
 * constructor first sets the global internal-mode flag, then builds the product and derives its
 * parts. Where the Python object lacks an attribute, it falls back to a fake member or a default
 * value. The several Connect overloads all funnel into DoConnect, which turns a missing-device
 * Python error into false. Most other members forward to one Python method or attribute inside
 * Invoke, and OnDispose disconnects before it releases the parts it built.
 */
using Python.Runtime;
using JaldeVia.Core.Python;
using RICBox.Core.Converters;

namespace RICBox.Core
{
    public abstract class Product : PythonObjectContainer, IProduct
    {
        /// <summary>
        /// Null when the Python product has no config_load_complete attribute; the ?. in OnDispose
        /// covers that case.
        /// </summary>
        private PythonEvent<Product>? _configLoadCompleteEvent;
        /// <summary>
        /// The last view handed out by CurrentConfigurationView; it is owned here and disposed on
        /// the next read or on disposal.
        /// </summary>
        private IConfigurationView? _currentConfigurationView;
        /// <summary>
        /// Called from the base constructor, so implementations run before any derived constructor
        /// body.
        /// </summary>
        protected abstract PyObject CreateProduct(string partNumber, string hardwareRevision);

        public event EventHandler? ConfigChanged;

        public Product(string partNumber, string hardwareRevision)
        {
            // The global mode must be set before CreateProduct, because the product is built while
            // ixtenor.IS_INTERNAL is in effect.
            SetMode(Mode.IsInternal);
            PythonObject = CreateProduct(partNumber, hardwareRevision);

            Invoke(() =>
            {
                // A Python class name ending in Composite selects DeviceComposite; any other name
                // gets a plain Device around the same device attribute.
                if (PythonObject.ClassName().EndsWith("Composite"))
                {
                    this.Device = new DeviceComposite(PythonObject.GetAttr("device"));
                }
                else
                {
                    this.Device = new Device(PythonObject.GetAttr("device"));
                }
                // The CLI interpreter is built on the whole product object, not on a
                // sub-attribute.
                CliInterpreter = new CliInterpreter(PythonObject);

                // Each optional attribute below is checked with HasAttr, so a product lacking it
                // still gets a usable member: fakes for ui, status_monitor and configs, and false
                // for can_create_addendum.
                if (PythonObject.HasAttr("ui"))
                {
                    UiMediator = new UiMediator(PythonObject.GetAttr("ui"));
                }
                else
                {
                    UiMediator = new FakeUiMediator();
                }

                if (PythonObject.HasAttr("status_monitor"))
                {
                    // Like the CLI interpreter, the status monitor receives the whole product
                    // object.
                    StatusMonitor = new StatusMonitor(PythonObject);
                }
                else
                {
                    StatusMonitor = new FakeStatusMonitor();
                }

                if (PythonObject.HasAttr("can_create_addendum"))
                {
                    CanCreateAddendum = PythonObject.GetAttrAsTAndDispose<bool>("can_create_addendum");
                }
                else
                {
                    CanCreateAddendum = false;
                }

                // Only the method's presence is checked; ExportWriteAll uses this flag to skip the
                // call.
                CanExportWriteAll = PythonObject.HasAttr("export_writeall_using_metadata");

                if (PythonObject.HasAttr("configs"))
                {
                    this.Configs = new Configs(PythonObject.GetAttr("configs"));
                }
                else
                {
                    this.Configs = new FakeConfigs();
                }

                if (PythonObject.HasAttr("config_load_complete"))
                {
                    // Without this attribute, ConfigChanged is never raised.
                    _configLoadCompleteEvent = new PythonEvent<Product>(this, x => x.OnConfigLoadComplete(), "config_load_complete");
                }

                if (PythonObject.HasAttr("supports_probing"))
                {
                    SupportsProbing = PythonObject.GetAttrAsTAndDispose<bool>("supports_probing");
                }
                else
                {
                    // Unlike the other flags, a missing supports_probing defaults to true.
                    SupportsProbing = true;
                }
            });
        }

        private void OnConfigLoadComplete()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetMode(bool internalMode = false)
        {
            // Goes through PyEnvironment.Current rather than this object's Invoke and does not
            // touch PythonObject, which the constructor has not yet assigned when it calls this.
            PyEnvironment.Current.Invoke(scope =>
            {
                string isInternal = internalMode ? "True" : "False";
                scope.Exec("import ixtenor");
                // With internalMode true, the executed statement is ixtenor.IS_INTERNAL = True;
                // the setting is module-wide, not per product.
                scope.Exec("ixtenor.IS_INTERNAL = " + isInternal);
            });
        }

        public bool Connect()
        {
            return DoConnect();
        }

        public bool Connect(IConnectionSettings connectionSettings)
        {
            return DoConnect(connectionSettings);
        }

        public bool Connect(Dictionary<string, IConnectionSettings> connectionSettings)
        {
            return DoConnect(connectionSettingsMcm: connectionSettings);
        }

        /// <summary>
        /// Connects with the settings the driver derives from the attached device; false when it
        /// derives none.
        /// </summary>
        public bool Connect(AttachedDevice attachedDevice)
        {
            var connectionSettings = CreateConnectionSettings(attachedDevice);
            // Short-circuits: when no settings can be derived, DoConnect is not called and the
            // result is false.
            return connectionSettings != null && DoConnect(connectionSettings);
        }

        public bool ConnectWithCustomConnectionSettings()
        {
            return DoConnect(useCustomConnectionSettings: true);
        }

        /// <summary>
        /// Branch order matters. The custom flag wins over any settings, and no settings at all
        /// means a plain connect. A single settings object wins over the dictionary, and the
        /// dictionary is used only when it alone is given.
        /// </summary>
        private bool DoConnect(IConnectionSettings? connectionSettings = null,
                               Dictionary<string, IConnectionSettings>? connectionSettingsMcm = null,
                               bool useCustomConnectionSettings = false)
        {
            try
            {
                return Invoke(() =>
                {
                    if (useCustomConnectionSettings)
                    {
                        PythonObject.InvokeMethodAndDispose("connect_with_custom_connection_settings");
                    }
                    else if (connectionSettings == null && connectionSettingsMcm == null)
                    {
                        PythonObject.InvokeMethodAndDispose("connect");
                    }
                    else if (connectionSettings != null)
                    {
                        using var pyConnSettings = connectionSettings.ToPython();
                        PythonObject.InvokeMethodAndDispose("connect", pyConnSettings);
                    }
                    else
                    {
                        using PyDict mcmPyConnSettings = new PyDict();

                        foreach (KeyValuePair<string, IConnectionSettings> kvp in connectionSettingsMcm!)
                        {
                            // Each entry is converted separately under the same string key, so
                            // Python receives one dictionary holding a settings object per key.
                            mcmPyConnSettings[kvp.Key] = kvp.Value.ToPython();
                        }
                        PythonObject.InvokeMethodAndDispose("connect", mcmPyConnSettings);
                    }
                    // True only means the Python call returned without raising; the connection
                    // state is not checked.
                    return true;
                });
            }
            catch (Exception e)
            {
                // "No devices attached" is detected by the Python exception's type name and
                // becomes false; every other failure is rethrown.
                if ((e.GetBaseException() as PythonException)?.Type.Name == "NoAttachedDevicesError")
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Does not go through DoConnect, so a NoAttachedDevicesError propagates instead of
        /// becoming false. With no settings, it connects using a new EmulatorI2cSettings.
        /// </summary>
        internal void ConnectToEmulator(IConnectionSettings? settings = null)
        {
            if (settings == null)
            {
                settings = new EmulatorI2cSettings();
            }
            Invoke(() =>
            {
                using PyObject pyConnSettings = settings.ToPython();
                PythonObject.InvokeMethodAndDispose("connect", pyConnSettings);
            });
        }

        public void Disconnect()
        {
            Invoke(() =>
            {
                PythonObject.InvokeMethodAndDispose("disconnect");
            });
        }

        public void WriteAll()
        {
            Invoke(() =>
            {
                PythonObject.InvokeMethodAndDispose("writeall");
            });
        }

        public void ReadAll()
        {
            Invoke(() =>
            {
                // Reading everything is done by calling Sync on Device.Diffs, not by calling a
                // Python readall method.
                this.Device.Diffs.Sync();
            });
        }

        public void SaveSettings(string filename)
        {
            Invoke(() =>
            {
                using PyString pyFilename = new PyString(filename);
                PythonObject.InvokeMethodAndDispose("save_settings", pyFilename);
            });
        }

        public void LoadSettings(string filename)
        {
            Invoke(() =>
            {
                using PyString pyFilename = new PyString(filename);
                PythonObject.InvokeMethodAndDispose("load_settings", pyFilename);

                // Configs are reloaded right after the Python load, inside the same Invoke.
                this.Configs?.ReloadConfigs();
            });
        }

        public void CreateAddendum(string filename)
        {
            Invoke(() =>
            {
                using PyString pyFilename = new PyString(filename);
                PythonObject.InvokeMethodAndDispose("create_addendum", pyFilename);
            });
        }

        public void ExportWriteAll(string filename)
        {
            // When the product lacks export_writeall_using_metadata, this returns silently without
            // calling Python.
            if (CanExportWriteAll)
            {
                Invoke(() =>
                {
                    using PyString pyFilename = new PyString(filename);
                    PythonObject.InvokeMethodAndDispose("export_writeall_using_metadata", pyFilename);
                });
            }
        }

        public IReadOnlyList<AttachedDevice> Probe()
        {
            return Invoke(() =>
            {
                List<AttachedDevice> devices = new();
                using PyObject pyDevices = PythonObject.InvokeMethod("probe");
                foreach (var pyDevice in pyDevices)
                {
                    string className = pyDevice.ClassName();
                    // Class names must match exactly under ordinal comparison. Any other name
                    // throws, which aborts the whole probe and discards the devices already
                    // collected.
                    AttachedDevice attachedDevice = className switch
                    {
                        _ when className.Equals("AttachedDevice", StringComparison.Ordinal) => AttachedDevice.FromPython(pyDevice),
                        _ when className.Equals("AttachedI2cDevice", StringComparison.Ordinal) => AttachedI2cDevice.FromPython(pyDevice),
                        _ when className.Equals("AttachedSpmiDevice", StringComparison.Ordinal) => AttachedSpmiDevice.FromPython(pyDevice),
                        _ => throw new Exception("Unknown attached device class type " + className)
                    };
                    devices.Add(attachedDevice);
                }
                return devices;
            });
        }

        public IConnectionSettings? CreateConnectionSettings(AttachedDevice attachedDevice)
        {
            using Prober prober = new();
            return prober.ConnectionSettingsFromFoundDevice(attachedDevice, this.Device);
        }

        protected override void OnDispose()
        {
            // Disconnects first, while the device and the other parts are still alive, then
            // releases the parts. A part is disposed only if its runtime type implements
            // IDisposable.
            if (Device.IsConnected)
            {
                Disconnect();
            }
            _configLoadCompleteEvent?.Dispose();

            if (StatusMonitor is IDisposable statusMonitorDispose)
                statusMonitorDispose.Dispose();

            if (_currentConfigurationView is IDisposable currentConfigurationViewDispose)
                currentConfigurationViewDispose.Dispose();

            if (Device is IDisposable deviceDispose)
                deviceDispose.Dispose();

            if (CliInterpreter is IDisposable cliInterpreterDispose)
                cliInterpreterDispose.Dispose();

            Configs?.Dispose();
        }

        public IDevice Device { get; private set; }
        public ICliInterpreter CliInterpreter { get; private set; }
        public IUiMediator UiMediator { get; private set; }
        public Dictionary<string, List<string>> Overview
        {
            get
            {
                // A new dictionary is built on each read. Keys come from the Python mapping's
                // items, and each value is that item's iterable converted to a string list.
                Dictionary<string, List<string>> overview = new Dictionary<string, List<string>>();
                Invoke(() =>
                {
                    using PyObject pyOverview = PythonObject.GetAttr("overview");

                    foreach (PyObject pyCallbackTuple in pyOverview.InvokeMethod("items"))
                    {
                        using PyTuple tuple = PyTuple.AsTuple(pyCallbackTuple);
                        string key = tuple[0].As<string>();
                        List<string> values = tuple[1].AsEnumerable<string>().ToList();
                        overview[key] = values;
                    }
                });
                return overview;
            }
        }

        public string PowerEstimate
        {
            get
            {
                return Invoke(() =>
                {
                    // Python newlines are converted to the platform's, e.g. "a\nb" becomes
                    // "a\r\nb" on Windows.
                    return PythonObject.InvokeMethodAsTAndDispose<string>("power_estimate_display").Replace("\n", Environment.NewLine);
                });
            }
        }

        public Dictionary<string, string> References
        {
            get
            {
                // Built fresh on every read; it is empty when the Python references mapping is
                // empty.
                Dictionary<string, string> references = new()
                {

                };
                Invoke(() =>
                {
                    using PyObject pyReferences = PythonObject.GetAttr("references");
                    foreach (PyObject pyCallbackTuple in pyReferences.InvokeMethod("items"))
                    {
                        using PyTuple tuple = PyTuple.AsTuple(pyCallbackTuple);
                        string key = tuple[0].As<string>();
                        string value = tuple[1].As<string>();
                        references[key] = value;
                    }
                });
                return references;
            }
        }

        public IConfigurationView? CurrentConfigurationView
        {
            get
            {
                // Each read disposes the previously returned view, so callers must not keep using
                // an older instance after reading this property again.
                if (_currentConfigurationView is IDisposable configView)
                {
                    configView.Dispose();
                }
                _currentConfigurationView = null;
                Invoke(() =>
                {
                    using PyObject cfgView = PythonObject.GetAttr("current_configuration_view");
                    // A Python None leaves the field null, so the property returns null.
                    if (cfgView.IsNone()) return;
                    _currentConfigurationView = new ConfigurationView(cfgView);
                });
                return _currentConfigurationView;
            }
        }
        public IStatusMonitor StatusMonitor { get; private set; }
        public IConfigs Configs { get; private set; }
        public bool CanCreateAddendum { get; private set; }
        public bool CanExportWriteAll { get; private set; }
        public bool SupportsProbing { get; private set; }
    }
}
