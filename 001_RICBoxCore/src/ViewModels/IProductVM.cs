/*
 * View-model over a product: Initialize receives the IProduct, and many members repeat it, such as
 * the Connect overloads, Probe, ReadAll, WriteAll, settings, addendum, export, status monitor and
 * configs. It adds register access by offset, connection and dirty state, Can flags, bindable
 * field, violation and overview collections, and a field map.
 */
namespace RICBox.Core.ViewModels;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Numerics;
using JaldeVia.Core;
using RICBox.Core.Events;

public interface IProductVM : INotifyPropertyChanged, IDisposable
{
    void Initialize(IProduct p);

    /// <summary>
    /// The deviceId and memoryName parameters here and below default to null when omitted.
    /// </summary>
    IDevice GetDevice(string? deviceId = null);

    ObservableCollection<IDataFieldLiveVM> DataFields { get; }
    ObservableCollection<IViolationVM> Violations { get; }
    ObservableCollection<OverviewItemVM> Overview { get; }
    string PowerEstimate { get; }
    void RefreshOverview();
    void RefreshPowerEstimate();

    void WriteRegister(int offset, string? memoryName = null, string? deviceId = null);
    BigInteger ReadRegister(int offset, string? memoryName = null, string? deviceId = null);
    IReadOnlyList<IDiff> GetCurrentDiffs(string? memoryName = null, string? deviceId = null);
    IReadOnlyList<IDataFieldLiveVM> GetBitSetsAtRegisterMapOffset(int offset, string? memoryName = null, string? deviceId = null, bool includeInactive = false);

    IReadOnlyList<AttachedDevice> Probe();

    bool Connect();
    bool Connect(IConnectionSettings settings);
    bool Connect(Dictionary<string, IConnectionSettings> settings);
    bool Connect(AttachedDevice attachedDevice);
    bool ConnectWithCustomConnectionSettings();
    void Disconnect();

    bool IsConnected { get; }

    void WriteAll();
    bool CanWriteAll { get; }
    void ReadAll();
    bool CanReadAll { get; }

    void SaveSettings(string filename);
    void LoadSettings(string filename);

    void CreateAddendum(string filename);
    bool CanCreateAddendum { get; }

    void ExportWriteAll(string filename);
    bool CanExportWriteAll { get; }

    /// <summary>
    /// This is read-only here, while IProduct exposes a plain Dictionary.
    /// </summary>
    ReadOnlyDictionary<string, string> References { get; }
    bool SupportsProbing { get; }

    bool IsDirty { get; }

    /// <summary>
    /// It has the dictionary type that ViolationCollectorVM takes, and that class looks fields up
    /// by a violation's canonical name.
    /// </summary>
    Dictionary<string, IDataFieldLiveVM> DataFieldMap { get; }

    IList<string> DeviceIds { get; }

    IConfigurationViewVM? CurrentConfigurationView { get; }

    ICliInterpreter CliInterpreter { get; }
    IDiffManager Diffs { get; }
    IStatusMonitor StatusMonitor { get; }
    IConfigs Configs { get; }

    DriverInfo DriverInfo { get; }
}
