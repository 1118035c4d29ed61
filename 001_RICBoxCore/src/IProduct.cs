namespace RICBox.Core;

using System;
using System.Collections.Generic;

/// <summary>
/// Contract for a product driver: connection, register transfer, settings files and UI hooks.
/// </summary>
public interface IProduct
{
    event EventHandler ConfigChanged;

    /// <summary>
    /// The device.
    /// </summary>
    IDevice Device { get; }

    /// <summary>
    /// Connect to the device using the settings indicated in the configuration file.
    /// </summary>
    /// <returns>True if connected.</returns>
    bool Connect();

    /// <summary>
    /// Connect to the device using provided settings.
    /// </summary>
    /// <param name="connectionSettings">Settings to be used for connection.</param>
    /// <returns>True if connected.</returns>
    bool Connect(IConnectionSettings connectionSettings);

    /// <summary>
    /// Connect to one or more devices using provided settings.
    /// </summary>
    /// <param name="connectionSettings">Dictionary of device and settings.</param>
    bool Connect(Dictionary<string, IConnectionSettings> connectionSettings);

    /// <summary>
    /// Connect to the device using a provided <see cref="AttachedDevice"/>. Custom connection settings can be configured via <see cref="ConnectWithCustomConnectionSettings()"/>.
    /// </summary>
    /// <param name="attachedDevice">The device to connect to.</param>
    /// <returns>True if connected.</returns>
    bool Connect(AttachedDevice attachedDevice);

    /// <summary>
    /// Connect to the device with custom connection settings. Only usable if a valid <see cref="AttachedDevice"/> has been provided via <see cref="Probe"/>.
    /// </summary>
    /// <returns>True if connected.</returns>
    bool ConnectWithCustomConnectionSettings();

    /// <summary>
    /// Disconnect from the device.
    /// </summary>
    void Disconnect();

    /// <summary>
    /// Write all register values to the device.
    /// </summary>
    void WriteAll();

    /// <summary>
    /// Read all register values from the device.
    /// </summary>
    void ReadAll();

    /// <summary>
    /// CLI command interpreter.
    /// </summary>
    ICliInterpreter CliInterpreter { get; }

    /// <summary>
    /// Save the configuration to disk.
    /// </summary>
    /// <param name="filename">Name of CXML file.</param>
    void SaveSettings(string filename);

    /// <summary>
    /// Load the configuration from disk.
    /// </summary>
    /// <param name="filename">Name of CXML file.</param>
    void LoadSettings(string filename);

    /// <summary>
    /// Power estimate text, kept as a string.
    /// </summary>
    string PowerEstimate { get; }

    /// <summary>
    /// Ask the driver to save an XML addendum.
    /// </summary>
    /// <param name="filename">Name of XML file.</param>
    void CreateAddendum(string filename);

    /// <summary>
    /// True if this product supports the <see cref="ProductPluginMenu.File"/> ("File | Save Addendum..."/"File | Load Addendum...") menu.
    /// </summary>
    bool CanCreateAddendum { get; }

    /// <summary>
    /// Save the current, unsaved "write all" list to the specified filename.
    /// </summary>
    void ExportWriteAll(string filename);

    /// <summary>
    /// True if this product supports the <see cref="ProductPluginMenu.File"/> ("File | Export Write All...") menu.
    /// </summary>
    bool CanExportWriteAll { get; }

    /// <summary>
    /// Dictionary of references to public datasheets/TRM's related to this product. Format of dictionary is { title, hyperlink }
    /// </summary>
    Dictionary<string, string> References { get; }

    /// <summary>
    /// The current configuration view.
    /// </summary>
    IConfigurationView? CurrentConfigurationView { get; }

    /// <summary>
    /// Listing of functional areas and nested content to be displayed in overview. Will be null if the plugin manifest does not desire a generated overview.
    /// </summary>
    Dictionary<string, List<string>> Overview { get; }

    /// <summary>
    /// Attempt to detect any attached/powered reference designs (evaluation boards, CCG, PEVK, etc.)
    /// </summary>
    /// <returns>A list of <see cref="AttachedDevice"/> that represent attached reference designs that be connected to this product's driver.</returns>
    IReadOnlyList<AttachedDevice> Probe();

    /// <summary>
    /// True if the product supports attached/powered reference design auto detection.
    /// </summary>
    bool SupportsProbing { get; }

    /// <summary>
    /// Status monitor that polls the fields listed on the status page.
    /// </summary>
    IStatusMonitor StatusMonitor { get; }

    IConfigs Configs { get; }

    /// <summary>
    /// Channel through which the driver asks the UI to change its elements.
    /// </summary>
    IUiMediator UiMediator { get; }
}
