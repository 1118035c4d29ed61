namespace RICBox.Core;

/// <summary>
/// A collection of UI elements and their state, supplied to a client by the plugin system.
/// For use primarily to communicate between ricpy and PluginForm.
/// </summary>
public class UiState
{
    /// <summary>
    /// Name of the UI element
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Whether or not the element is visible
    /// </summary>
    public bool? IsVisible { get; set; }

    /// <summary>
    /// Whether or not the element is enabled
    /// </summary>
    public bool? IsEnabled { get; set; }

    /// <summary>
    /// Current text displayed in or by the element
    /// </summary>
    public string? Text { get; set; }

    /// <summary>
    /// The current tool tip displayed on the element
    /// </summary>
    /// <remarks>
    /// This will supercede but not clear any statically set tool tip
    /// i.e. if this is set to "", the element will display its normal static tool tip
    /// </remarks>
    public string? ToolTip { get; set; }
}
