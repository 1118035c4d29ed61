/*
 * Wraps a loaded product for the UI and for scripts. Initialize binds the product, builds one live
 * view model per device data field and subscribes to product, device and event-aggregator events;
 * Cleanup removes those subscriptions and clears the collections. Device events become aggregator
 * messages, often sent through the UI dispatcher, so other view models learn about dirty state,
 * config changes, diffs, virtual memory writes and connection state. Two diff caches mirror the
 * device's offset and bitset diffs, and the bitset cache pushes diffs onto the matching field view
 * models. Most members dereference Product, so Initialize must run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Numerics;
using System.Threading.Tasks;
using NLog;
using JaldeVia.Core.Events;
using JaldeVia.UI.Core;
using JaldeVia.Core;
using Grpc.Core;
using System.Text;
using RICBox.Core.Events;


namespace RICBox.Core.ViewModels;

/// <summary>
/// Receives UI state and invoke-function requests through the event aggregator once
/// InitializeEventAggEvents has subscribed this instance.
/// </summary>
public abstract class ProductVM : ViewModelBase,
    IProductVM,
    IHandleEvent<UiStateRequest>,
    IHandleEvent<UiInvokeFunctionRequest>
{
    /// <summary>
    /// Filled with offset diffs from DiffsChanged and DoConnect; GetCurrentDiffs reads its contents
    /// filtered to Diff.
    /// </summary>
    private readonly DiffCache<IDiff> _diffCache;
    /// <summary>
    /// Filled with bitset diffs; its add and remove callbacks set or clear the diff on the field
    /// view model stored under the diff's canonical name.
    /// </summary>
    private readonly DiffCache<IDiff> _bitsetDiffCache;
    /// <summary>
    /// Stays null when the device has no violations, in which case Violations returns an empty
    /// collection.
    /// </summary>
    private ViolationCollectorVM _violationCollector;

    #region Constructors

    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Both caches share the same callbacks, which index DataFieldMap, so cache updates are only
    /// useful after Initialize has filled the map.
    /// </summary>
    public ProductVM()
    {
        _diffCache = new DiffCache<IDiff>(OnDiffCacheAdd, OnDiffCacheRemove);
        _bitsetDiffCache = new DiffCache<IDiff>(OnDiffCacheAdd, OnDiffCacheRemove);
    }

    /// <summary>
    /// Standard Dispose for Product View Model
    /// </summary>
    public virtual void Dispose()
    {
        // Cleanup reads Product.ConfigChanged before any null check, so Dispose expects Initialize
        // to have set Product.
        GC.SuppressFinalize(this);
        Cleanup();
    }

    #endregion Constructors

    /// <summary>
    /// A field appears under its canonical name and, when it differs, also under its display name,
    /// so the map can hold more entries than DataFields; lookups from diffs, value changes and the
    /// register map use canonical names.
    /// </summary>
    public Dictionary<string, IDataFieldLiveVM> DataFieldMap { get; } = new Dictionary<string, IDataFieldLiveVM>();
    /// <summary>
    /// Holds each field view model once, in device order; dirty tracking and cleanup iterate this
    /// list so display-name aliases are not visited twice.
    /// </summary>
    public ObservableCollection<IDataFieldLiveVM> DataFields { get; } = new ObservableCollection<IDataFieldLiveVM>();

    /// <summary>
    /// For a composite device, deviceId selects a child and an unknown id throws
    /// KeyNotFoundException; otherwise the id is ignored and Product.Device is returned as is,
    /// possibly null.
    /// </summary>
    public IDevice GetDevice(string deviceId = null)
    {
        if (Product.Device is IDeviceComposite compositeDevice)
        {
            if (compositeDevice.Devices.TryGetValue(deviceId, out var device))
            {
                return device;
            }
            throw new KeyNotFoundException($"unknown device id: {deviceId}");
        }
        else
        {
            return Product.Device;
        }
    }

    public ObservableCollection<OverviewItemVM> Overview { get; } = new ObservableCollection<OverviewItemVM>();

    protected IProduct Product { get; private set; }

    public ReadOnlyDictionary<string, string> References { get; private set; } = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>());

    /// <summary>
    /// Publishes the same message twice, once without and once with the request name as the second
    /// argument.
    /// </summary>
    private void OnUiMediatorRequest(object sender, UiRequestEventArgs e)
    {
        var msg = new UiMediatorRequest() { Kind = e.Kind, Name = e.Name, Value = e.Value };
        EventAggregator.Publish(msg);
        EventAggregator.Publish(msg, e.Name);
    }

    #region Event aggregator handlers

    public void Handle(UiStateRequest e)
    {
        // Answers synchronously through the callback; with a null Callback the state is still read
        // but discarded.
        var state = Product.UiMediator.GetState(e.Name);
        e.Callback?.Invoke(state);
    }

    /// <summary>
    /// Runs InvokeFunction on a thread-pool task so the UI thread stays free while the busy cursor
    /// is shown; failures surface as a "Driver Error" box, and the finally block resets the cursor
    /// in every case.
    /// </summary>
    public async void Handle(UiInvokeFunctionRequest e)
    {
        try
        {
            Ui.MessageBox.Cursor(true);
            await Task.Run(() => { Product.UiMediator.InvokeFunction(e.Name); });
        }
        catch (Exception exc)
        {
            // Clears the busy cursor before the error box opens; the finally block clears it again
            // without effect.
            Ui.MessageBox.Cursor(false);
            Ui.MessageBox.ShowError(exc.Message, "Driver Error");
        }
        finally
        {
            Ui.MessageBox.Cursor(false);
        }
    }
    #endregion

    #region Life cycle hooks

    // Called after the product is loaded to setup for UI or script access
    public virtual void Initialize(IProduct p)
    {
        // Stored first because every step below reads Product; data fields are built before
        // violations and diff events because both the collector and the cache callbacks use
        // DataFieldMap.
        this.Product = p;

        Product.ConfigChanged += Product_ConfigChanged;
        // Removes view models from an earlier Initialize so the list and map are rebuilt from this
        // product's device.
        DataFields.Clear();
        DataFieldMap.Clear();

        InitializeUiMediator();
        InitializeDataFields();
        InitializeViolations();
        InitializeDiffManagerEvents();
        InitializeOverview();
        InitializePowerEstimate();
        InitializeReferences();
        InitializeDriverInfo();
        // Runs last, so aggregator requests, which dereference Product.UiMediator, are only
        // handled once everything else is set.
        InitializeEventAggEvents();
    }

    private void InitializeUiMediator()
    {
        if (Product.UiMediator != null)
        {
            Product.UiMediator.Request += OnUiMediatorRequest;
        }
    }

    private void InitializeDataFields()
    {
        // Starts from the current flag, so an already dirty product stays dirty; otherwise it
        // turns true at the first dirty field, after which later fields are not checked.
        var inData = IsDirty;

        // A product without a device, or a device without fields, yields no view models and leaves
        // the flag unchanged.
        foreach (var dataField in Product.Device?.DataFields ?? Enumerable.Empty<IDataFieldLive>())
        {
            IDataFieldLiveVM vm;
            if (dataField is IMetadataLive metadataField)
            {
                vm = new MetadataLiveVM(metadataField);
            }
            else if (dataField is IBitSetLive bitSetField)
            {
                vm = new BitSetLiveVM(bitSetField);
            }
            else
            {
                // Only metadata and bitset fields are supported; any other type aborts Initialize
                // here, keeping the fields already added.
                throw new InvalidOperationException("Unknown data field live type " + dataField.GetType().FullName);
            }

            // Lets a field's IsDirty change recompute the product-wide flag in
            // DataFieldLiveVM_PropertyChanged.
            vm.PropertyChanged += DataFieldLiveVM_PropertyChanged;

            if (!inData)
            {
                inData |= vm.IsDirty;
            }

            // index datafields by simple name
            DataFieldMap[vm.CanonicalName] = vm;

            // index datafields by display name, also
            if (vm.CanonicalName != vm.DisplayName)
            {
                // The map indexer overwrites rather than throws, so when two fields share a name
                // the later field wins that entry.
                DataFieldMap[vm.DisplayName] = vm;
            }
            DataFields.Add(vm);
        }
        IsDirty = inData;

        if (Product.Device != null && Product.Device.DataFields != null)
        {
            // Value changes on the device are routed by canonical name to the matching view
            // model's Refresh.
            Product.Device.DataFields.ValueChanged += DataFields_DataFieldValueChanged;
        }

        // Send initial dirty state
        var ui = Ui;
        // Publishes the starting dirty state through the UI dispatcher even though the flag may
        // not have changed, so listeners begin in sync.
        ui.Dispatcher.RunOnUiAsync(() =>
        {
            var args = new DirtyFlagChanged() { IsDirty = this.IsDirty };
            EventAggregator.Publish(args);
        });
    }

    private void InitializeViolations()
    {
        if (Product.Device != null && Product.Device.Violations != null)
        {
            // Receives DataFieldMap already filled by InitializeDataFields.
            _violationCollector = new ViolationCollectorVM(Product.Device.Violations, DataFieldMap);
        }
    }

    private void InitializeDiffManagerEvents()
    {
        if(Product.Device != null && Product.Device.Diffs !=null)
        {
            Product.Device.Diffs.DiffsChanged += DiffManager_DiffsChanged;
        }
    }

    private void InitializeOverview()
    {
        RefreshOverview();
    }

    private void InitializePowerEstimate()
    {
        RefreshPowerEstimate();
    }

    private void InitializeReferences()
    {
        // ReadOnlyDictionary wraps the product's dictionary rather than copying it; a missing
        // dictionary becomes an empty one, so References is never null after this.
        this.References = Product.References != null ? 
            new ReadOnlyDictionary<string, string>(Product.References) : 
            new ReadOnlyDictionary<string, string>(new Dictionary<string, string>());
    }

    private void InitializeDriverInfo()
    {
        // Without a device, a default-constructed DriverInfo is used so DriverInfo is not null.
        DriverInfo = Product.Device != null ? 
            Product.Device.DriverInfo : 
            new DriverInfo();
    }

    private void InitializeEventAggEvents()
    {
        EventAggregator.Subscribe(this);

        // For a composite device each child's virtual memory is watched, skipping children without
        // one; otherwise only the single device's memory is.
        if (DeviceIds.Any())
        {
            foreach (var devId in DeviceIds)
            {
                var device = GetDevice(devId);
                if(device.VirtualMemory != null)
                {
                    device.VirtualMemory.Changed += this.VirtualMemory_Changed;
                }
            }
        }
        else if (Product.Device != null && Product.Device.VirtualMemory != null)
        {
            Product.Device.VirtualMemory.Changed += this.VirtualMemory_Changed;
        }
    }

    /// <summary>
    /// Mirrors InitializeEventAggEvents so each virtual memory handler added there is removed by
    /// the same device lookup.
    /// </summary>
    private void CleanupEventAggEvents()
    {
        EventAggregator.Unsubscribe(this);
        if (DeviceIds.Any())
        {
            foreach (var devId in DeviceIds)
            {
                var device = GetDevice(devId);
                if (device.VirtualMemory != null)
                {
                    device.VirtualMemory.Changed -= this.VirtualMemory_Changed;
                }
            }
        }
        else if (Product.Device != null && Product.Device.VirtualMemory != null)
        {
            Product.Device.VirtualMemory.Changed -= this.VirtualMemory_Changed;
        }
    }

    private void VirtualMemory_Changed(object sender, VirtualMemoryChangedEventArgs e)
    {
        // Copies the memory name, offset, data and device id into an aggregator message, so UI
        // listeners need no reference to the device.
        var args = new VirtualMemoryChanged(e.MemoryName, e.Offset, e.Data, e.DeviceId);
        EventAggregator.Publish(args);
    }

    /// <summary>
    /// Undoes Initialize: product, mediator, data field, diff and field subscriptions are removed,
    /// owned view models are cleaned up, and the collections are emptied.
    /// </summary>
    public override void Cleanup()
    {
        base.Cleanup();

        Product.ConfigChanged -= Product_ConfigChanged;

        if (Product?.UiMediator != null)
        {
            Product.UiMediator.Request -= OnUiMediatorRequest;
        }

        (_currentConfigurationViewVM as ICleanup)?.Cleanup();
        if (Product?.Device?.DataFields != null)
        {
            Product.Device.DataFields.ValueChanged -= DataFields_DataFieldValueChanged;
        }
        if (Product?.Device?.Diffs != null)
        {
            Product.Device.Diffs.DiffsChanged -= DiffManager_DiffsChanged;
        }
        (_violationCollector as ICleanup)?.Cleanup();
        foreach (var field in DataFields)
        {
            field.PropertyChanged -= DataFieldLiveVM_PropertyChanged;
        }
        // Note: Probably don't need to dispose virtualmemory file.. handled by child classes
        foreach (var cleanupItem in new[] { DataFields.OfType<ICleanup>(), Overview.OfType<ICleanup>() }.SelectMany(x => x))
        {
            // Entries of DataFields and Overview that implement ICleanup are cleaned before both
            // collections are cleared below.
            cleanupItem.Cleanup();
        }
        DataFields.Clear();
        DataFieldMap.Clear();
        Overview.Clear();
        // Kept last among the steps that need Product, since it looks up the devices whose virtual
        // memory was subscribed.
        CleanupEventAggEvents();
    }

    #endregion

    /// <summary>
    /// Rebuilds the list from Product.Overview; when that is null the current list is left
    /// unchanged.
    /// </summary>
    public void RefreshOverview()
    {
        if(Product.Overview != null)
        {
            Overview.Clear();
            // Each entry is "name:value". Only the first colon separates the name; later parts are
            // joined with their colons, so "Time: 10:20" gives the value "10:20". Entries without
            // a colon are skipped.
            foreach ((var cat, var items) in Product.Overview)
            {
                try
                {
                    // Sized to the raw entry count; skipped entries simply leave capacity unused.
                    var itemPairList = new List<OverviewItemPair>(items.Count);
                    foreach (var valuePair in items)
                    {
                        // RemoveEmptyEntries drops empty segments, so "A::B" gives value "B"
                        // rather than ":B", and "A:" or ":B" split to one part and are skipped.
                        var vp_split = valuePair.Split(':', StringSplitOptions.RemoveEmptyEntries);
                        if (vp_split.Length >= 2)
                        {
                            itemPairList.Add(
                            new OverviewItemPair()
                            {
                                Name = vp_split[0].Trim(),
                                Value = String.Join(":",
                                            vp_split[1..])
                                        .Trim()
                            }
                        );
                        }
                    }
                    var overviewItem =
                    new OverviewItemVM()
                    {
                        Category = cat,
                        Items = new ObservableCollection<OverviewItemPair>(itemPairList)
                    };
                    Overview.Add(overviewItem);
                }
                catch 
                {
                    // A category that fails, for example with null items, is logged and skipped;
                    // the other categories are still added.
                    _logger.Debug($"Error parsing overview items in {cat} category");
                }
                
            }
        }
    }

    /// <summary>
    /// A null estimate keeps the previous value.
    /// </summary>
    public void RefreshPowerEstimate()
    {
        if(Product.PowerEstimate != null)
        {
            PowerEstimate = Product.PowerEstimate;
        }
    }

    private void DataFieldLiveVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (sender is IDataFieldLiveVM && e.PropertyName == "IsDirty")
        {
            // The product is dirty while any field is, so a field turning clean clears the flag
            // only when no other field is still dirty.
            var isdirty = DataFields.Any(f => f.IsDirty);
            // Publishes only when the aggregate value actually flips, and the message goes out
            // through the UI dispatcher.
            if(IsDirty != isdirty)
            {
                IsDirty = isdirty;
                var ui = Ui;

                ui.Dispatcher.RunOnUiAsync(() =>
                {
                    var args = new DirtyFlagChanged() { IsDirty = this.IsDirty };
                    EventAggregator.Publish(args);
                });
            }
        }
    }

    /// <summary>
    /// Names not in the map are ignored; Refresh runs through the UI dispatcher.
    /// </summary>
    private void DataFields_DataFieldValueChanged(object sender, DataFieldLiveChangedEventArgs e)
    {
        if (DataFieldMap.TryGetValue(e.CanonicalName, out var fieldVm))
        {
            var ui = Ui;

            ui.Dispatcher.RunOnUiAsync(() =>
            {
                fieldVm.Refresh();
            });
        }
    }

    /// <summary>
    /// Both steps run through the UI dispatcher, rebuilding the overview before ConfigChanged is
    /// published so listeners see the new overview.
    /// </summary>
    private void Product_ConfigChanged(object sender, EventArgs e)
    {
        var ui = Ui;

        ui.Dispatcher.RunOnUiAsync(() =>
        {
            RefreshOverview();
            EventAggregator.Publish(new ConfigChanged());
        });
    }

    /// <summary>
    /// Caches are updated, firing their add and remove callbacks, before the messages go out, so
    /// listeners calling GetCurrentDiffs see the new contents.
    /// </summary>
    private void DiffManager_DiffsChanged(object sender, DiffsChangedEventArgs e)
    {
        _diffCache.Update(e.Diffs);
        _bitsetDiffCache.Update(e.BitSetDiffs);
        EventAggregator.Publish(new OffsetDiffsChanged(e.Diffs));
        EventAggregator.Publish(new BitSetDiffsChanged(e.BitSetDiffs));
    }

    private void OnDiffCacheAdd(IDiff diff)
    {
        if (diff is BitSetDiff bitset)
        {
            // The entry under a bitset's canonical name must exist and be a bitset view model;
            // otherwise the lookup throws KeyNotFoundException or the cast throws
            // InvalidCastException.
            var field = (IBitSetLiveVM)DataFieldMap[bitset.CanonicalName];
            field.SetDiff(bitset);
        }
    }

    private void OnDiffCacheRemove(IDiff diff)
    {
        if (diff is BitSetDiff bitset)
        {
            var field = (IBitSetLiveVM)DataFieldMap[bitset.CanonicalName];
            field.ClearDiff();
        }
    }

    /// <summary>
    /// Offset diffs must match memoryName and deviceId exactly, so null arguments select only diffs
    /// whose MemType or DeviceId is null; bitset diffs match on memory name and, given a device, on
    /// the prefix "deviceId." so "A" matches "A.CTRL.EN" but not "AB.X".
    /// </summary>
    public IReadOnlyList<IDiff> GetCurrentDiffs(string memoryName = null, string deviceId = null)
    {
        IEnumerable<Diff> regValPairs = _diffCache.Contents
            .OfType<Diff>()
            .Where(x => x.MemType == memoryName)
            .Where(x => x.DeviceId == deviceId);
        IEnumerable<BitSetDiff> bitsetValPairs = _bitsetDiffCache.Contents
            .OfType<BitSetDiff>()
            .Where(x => x.MemType == memoryName);
        if (deviceId != null)
        {
            bitsetValPairs = bitsetValPairs.Where(x => x.CanonicalName.StartsWith(deviceId + "."));
        }
        return regValPairs
            .OfType<IDiff>()
            .Concat(bitsetValPairs)
            .ToList();
    }

    /// <summary>
    /// A non-empty deviceId adds the prefix "deviceId." to names from the register map, so "CTRL"
    /// is looked up as "A.CTRL"; a name missing from DataFieldMap throws. Inactive fields are
    /// dropped unless includeInactive is set, and reserved fields unless Mode.IsInternal.
    /// </summary>
    public IReadOnlyList<IDataFieldLiveVM> GetBitSetsAtRegisterMapOffset(int offset, string memoryName = null, string deviceId = null, bool includeInactive = false)
    {
        string prefix = String.Empty;
        var device = this.GetDevice(deviceId);
        if (device is not IDeviceComposite && !String.IsNullOrEmpty(deviceId))
        {
            prefix = $"{deviceId}.";
        }

        var found = device.RegisterMap
             .FindAtOffset(offset, memoryName)
             .Select(canonicalName => this.DataFieldMap[prefix + canonicalName]);

        var activeOnly = found.Where(field => field.IsActive || includeInactive);
        var access = activeOnly.Where(field => Mode.IsInternal || !field.IsReserved);
        return access.ToList();
    }

    public void WriteRegister(int offset, string memoryName = null, string deviceId = null)
    {
        var device = this.GetDevice(deviceId);
       
        // There may be multiple fields matching the offset, we'll only
        // consider separate fields in the same register... if the user has
        // defined overlapping fields that's on them.
        var found = GetBitSetsAtRegisterMapOffset(offset, memoryName, deviceId)
            .Select(x => x.CanonicalName);

        if (found.Any())
        {
            // The register of the first match is rebuilt from virtual memory at the register's own
            // offset and length, which need not equal the requested offset, and written whole.
            IBitSetLiveVM field = (IBitSetLiveVM)this.DataFieldMap[found.First()];
            using (var register = device.RegisterMap.FindRegister(field.RegisterCanonicalName))
            {
                var values = device.VirtualMemory.ReadAtOffset(register.Offset, register.Length, memoryName);
                var val = register.ValueFromRegisterValues(values);
                device.Programmer.Write(val, register.CanonicalName, memoryName);
            }
        }
        else
        {
            // Field not found, treat offset as a register address
            var tgt = device.VirtualMemory.ReadAtOffset(offset, 1, memoryName);
            // Writes the single value held in virtual memory at that offset, converted to
            // BigInteger.
            device.Programmer.Write((BigInteger)tgt[0], offset, memoryName);
        }
    }

    /// <summary>
    /// Reads from the device and copies the result into virtual memory, resolving the offset to a
    /// whole register when a bitset covers it.
    /// </summary>
    public BigInteger ReadRegister(int offset, string memoryName = null, string deviceId = null)
    {
        var device = this.GetDevice(deviceId);

        // There may be multiple fields matching the offset, we'll only
        // consider separate fields in the same register... if the user has
        // defined overlapping fields that's on them.
        var found = GetBitSetsAtRegisterMapOffset(offset, memoryName, deviceId)
            .Select(x => x.CanonicalName);

        if (found.Any())
        {
            IBitSetLiveVM field = (IBitSetLiveVM)this.DataFieldMap[found.First()];
            using (var register = device.RegisterMap.FindRegister(field.RegisterCanonicalName))
            {
                return device.Programmer.ReadRegisterAndCopyToVirtual(register.CanonicalName);
            }
        }
        else
        {
            //nope.. no registry register... lets grab the hex
            var valueByOffset = device.Programmer.ReadOffsetAndCopyToVirtual(offset, 1, memoryName);

            // An empty read returns 0, which callers cannot tell apart from a register holding
            // zero.
            if (valueByOffset.Length == 0)
            {
                return 0;
            }

            return valueByOffset[0];
        }
    }

    public IReadOnlyList<AttachedDevice> Probe()
    {
        return this.Product.Probe();
    }

    public bool Connect()
    {
        return DoConnect(() => Product.Connect());
    }

    /// <summary>
    /// A null argument falls back to the parameterless connect and leaves the stored settings
    /// unchanged; stored settings are used only for error logging in DoConnect.
    /// </summary>
    public bool Connect(IConnectionSettings connectionSettings)
    {
        if (connectionSettings == null)
        {
            return Connect();
        }

        _mostRecentConnectionSettings = connectionSettings;
        return DoConnect(() => Product.Connect(connectionSettings));
    }

    public bool Connect(Dictionary<string, IConnectionSettings> connectionSettings)
    {
        if (connectionSettings == null)
        {
            return Connect();
        }

        _mostRecentMcmConnnectionSettings = connectionSettings;
        return DoConnect(() => Product.Connect(connectionSettings));
    }

    public bool Connect(AttachedDevice attachedDevice)
    {
        return DoConnect(() => Product.Connect(attachedDevice));
    }

    public bool ConnectWithCustomConnectionSettings()
    {
        return DoConnect(() => Product.ConnectWithCustomConnectionSettings());
    }

    /// <summary>
    /// Connect errors are caught and shown; a call that returns without error but leaves
    /// IsConnected false shows "No devices found". Afterwards IsConnected is checked again to seed
    /// the diff caches or report failure.
    /// </summary>
    bool DoConnect(Action connectAction)
    {
        try
        {
            connectAction();

            if (!IsConnected)
            {
                Ui.MessageBox.ShowAlert("No devices found.", "Device Connection");
            }
        }
        catch (Exception exc)
        {
            string errorText = "An error occured trying to connect to the device.\nPlease check your connection to the device.";
            Log.Debug(exc);

            // Each overload stores only its own kind of settings, so both can be set and then both
            // are logged.
            if(_mostRecentConnectionSettings != null)
            {
                Log.Error($"Unable to connect with connection settings: {_mostRecentConnectionSettings}");
            }

            if (_mostRecentMcmConnnectionSettings != null)
            {
                var details = _mostRecentMcmConnnectionSettings.Select(kvp => $"[{kvp.Key}] = {kvp.Value}");
                var allDetails = $"Unable to connect with connection settings: " + string.Join(", ", details);
                Log.Error(allDetails);
            }

            Log.Error($"Connection error message: " + errorText);     
            Ui.MessageBox.ShowError(errorText,"Unable to Connect");

            // Cleared after logging so a later failure reports only the settings set for that
            // attempt.
            _mostRecentConnectionSettings = null;
            _mostRecentMcmConnnectionSettings = null;
        }

        if (IsConnected)
        {
            // This ensures that we snapshot at least once.
            Product.Device.Diffs.ReadAndTrack();

            // Get initial diffs and process, if any
            var diffs = Product.Device.Diffs.GetDiffs(null);
            // Split by concrete type in the same way DiffsChanged delivers them, so
            // GetCurrentDiffs works before the first DiffsChanged event.
            var offsetDiff = diffs.OfType<Diff>().ToList();
            var bitsetDiff = diffs.OfType<BitSetDiff>().ToList();
            _diffCache.Update(offsetDiff);
            _bitsetDiffCache.Update(bitsetDiff);
            EventAggregator.Publish(new OffsetDiffsChanged(offsetDiff));
            EventAggregator.Publish(new BitSetDiffsChanged(bitsetDiff));

            EventAggregator.Publish(new ConnectionChanged(IsConnected));
            EventAggregator.Publish(new GlobalStatus("Connected", true));
        }
        else
        {
            EventAggregator.Publish(new ConnectionChanged(IsConnected));
            EventAggregator.Publish(new GlobalStatus("Failed to establish a connection", true));
        }

        // Raised for both outcomes, since an attempt may have changed connection state.
        RaisePropertyChanged(() => IsConnected);     
        return IsConnected;
    }

    /// <summary>
    /// Exceptions from Product.Disconnect propagate before any notification is raised.
    /// </summary>
    public void Disconnect()
    {
        Product.Disconnect();
        RaisePropertyChanged(() => IsConnected);

        EventAggregator.Publish(new ConnectionChanged(IsConnected));
        EventAggregator.Publish(new GlobalStatus("Disconnected", true));
    }

    /// <summary>
    /// Returns without notice when not connected; errors are shown in a box and the cursor is reset
    /// in the finally block.
    /// </summary>
    public void WriteAll()
    {
        if (!CanWriteAll)
        {
            return;
        }
        try
        {
            Ui.MessageBox.Cursor(true);
            Product.WriteAll();
            EventAggregator.Publish(new GlobalStatus("Device programmed", true));
        }
        catch (Exception exc)
        {
            string errorText = "An error occured trying to program the device.\nPlease check your connection to the device.";
            Log.Debug(exc);
            Log.Error($"An error occurred calling WriteAll: " + errorText);
            Ui.MessageBox.Cursor(false);
            Ui.MessageBox.ShowError(errorText,"Device Programming Failed");
        }
        finally
        {
            Ui.MessageBox.Cursor(false);
        }
    }

    public bool CanWriteAll
    {
        get { return IsConnected; }
    }

    /// <summary>
    /// Returns without notice when not connected; unlike WriteAll, errors propagate and no busy
    /// cursor is shown.
    /// </summary>
    public void ReadAll()
    {
        if (!CanReadAll)
        {
            return;
        }
        Product.ReadAll();
        EventAggregator.Publish(new GlobalStatus("Device read", true));
    }

    public bool CanReadAll
    {
        get { return IsConnected; }
    }

    /// <summary>
    /// The flag is cleared only after the save returns, so a failing save leaves the product dirty;
    /// field view models keep their own IsDirty values.
    /// </summary>
    public void SaveSettings(string filename)
    {
        Product.SaveSettings(filename);
        IsDirty = false;
        var ui = Ui;

        ui.Dispatcher.RunOnUiAsync(() =>
        {
            var args = new DirtyFlagChanged() { IsDirty = this.IsDirty };
            EventAggregator.Publish(args);
        });
    }

    /// <summary>
    /// For gRPC failures with an "exception_message" trailer, that trailer is Base64-decoded as
    /// UTF-8 and shown instead of exc.Message.
    /// </summary>
    public void ExportWriteAll(string filename)
    {
        try
        {
            Product.ExportWriteAll(filename);
            EventAggregator.Publish(new GlobalStatus("Register Write Export completed", true));
        }
        catch(Exception exc)
        {
            var errMessage = exc.Message;
            var rpcError = exc as RpcException;
            if(rpcError != null)
            {
                var exceptionMetadata = rpcError.Trailers.FirstOrDefault(t => t.Key == "exception_message");
                if(exceptionMetadata != null)
                {
                    errMessage = Encoding.UTF8.GetString(Convert.FromBase64String(exceptionMetadata.Value));
                }
            }
            Log.Debug(exc);
            Log.Error($"Unable to create register write export: " + errMessage);
            Ui.MessageBox.ShowError(errMessage, "Unable to complete Register Write Export");
        }
    }

    /// <summary>
    /// The dirty flag is not changed here.
    /// </summary>
    public void LoadSettings(string filename)
    {
        Product.LoadSettings(filename);
    }

    public void CreateAddendum(string filename)
    {
        try
        {
            Ui.MessageBox.Cursor(true);
            Product.CreateAddendum(filename);
            EventAggregator.Publish(new GlobalStatus("Addendum created", true));
        }
        catch (Exception exc)
        {
            var errMessage = exc.Message;
            Log.Debug(exc);
            Log.Error($"Unable to create addendum: " + errMessage);
            Ui.MessageBox.Cursor(false);
            Ui.MessageBox.ShowError(errMessage, "Unable to Generate Addendum");
        }
        finally
        {
            Ui.MessageBox.Cursor(false);
        }
    }

    #region Backing fields

    /// <summary>
    /// Without a collector, each read returns a new empty collection, so bindings to it see no
    /// later additions.
    /// </summary>
    public ObservableCollection<IViolationVM> Violations => _violationCollector?.Violations ?? new ObservableCollection<IViolationVM>();

    public string PowerEstimate { get; private set; }

    public DriverInfo DriverInfo { get; private set; }

    public bool IsConnected => Product?.Device?.IsConnected ?? false;

    IConfigurationViewVM _currentConfigurationViewVM;

    IConnectionSettings _mostRecentConnectionSettings;

    Dictionary<string, IConnectionSettings> _mostRecentMcmConnnectionSettings;

    /// <summary>
    /// Each read cleans up the previous view model and builds a new one, so two reads give
    /// different instances and the first is already cleaned up.
    /// </summary>
    public IConfigurationViewVM CurrentConfigurationView
    {
        get
        {
            (this._currentConfigurationViewVM as ICleanup)?.Cleanup();
            if (Product.CurrentConfigurationView is not null)
            {
                _currentConfigurationViewVM = new ConfigurationViewVM(Product.CurrentConfigurationView);
                return _currentConfigurationViewVM;
            }
            return null;
        }
    }

    /// <summary>
    /// Without a register map, the defaults are big-endian order and one byte per register.
    /// </summary>
    public bool IsLittleEndian => Product?.Device?.RegisterMap?.IsLittleEndian ?? false;

    public Int32 BytesPerRegister => Product?.Device?.RegisterMap?.BytesPerRegister ?? 1;

    /// <summary>
    /// These capability flags read false when no product is loaded.
    /// </summary>
    public bool CanCreateAddendum => Product?.CanCreateAddendum ?? false;

    public bool CanExportWriteAll => Product?.CanExportWriteAll ?? false;

    public bool SupportsProbing => Product?.SupportsProbing ?? false;

    bool _isDirty;
    /// <summary>
    /// The setter is private, so only InitializeDataFields, field dirty tracking and SaveSettings
    /// change the flag.
    /// </summary>
    public bool IsDirty
    {
        get => _isDirty;
        private set
        {
            Set(ref _isDirty, value);
        }
    }

    #endregion Backing fields

    public ICliInterpreter CliInterpreter => Product?.CliInterpreter;

    public IDiffManager Diffs => Product?.Device?.Diffs;

    public IStatusMonitor StatusMonitor => Product?.StatusMonitor;

    public IConfigs Configs => Product?.Configs;

    /// <summary>
    /// Builds a fresh list of child device ids on each read; empty for a non-composite device or no
    /// product, which routes virtual memory subscriptions to the single device.
    /// </summary>
    public IList<string> DeviceIds
    {
        get
        {
            if(Product?.Device is IDeviceComposite dev)
            {
                return dev.Devices.Keys.ToList();
            }
            return Array.Empty<string>();
        }
    }
}
