using RICBox.UI.WPF.Core.Plugins;
using RICBox.ViewModels;
using RICBox.ViewModels.Updater;
using Semver;
using System.Diagnostics.CodeAnalysis;

namespace RICBox.Events;

/// <summary>
/// Carries no data; the message type alone signals the request to close the application.
/// </summary>
[ExcludeFromCodeCoverage]
public class ShutdownApp;

/// <summary>
/// Distinct from ShutdownApp: this one announces that shutdown is already under way.
/// </summary>
[ExcludeFromCodeCoverage]
public class ShuttingDown;

[ExcludeFromCodeCoverage]
public class SetTitleBar
{
  /// <summary>
  /// Defaults to empty strings so subscribers never receive null text or tooltip.
  /// </summary>
  public string Text { get; init; } = string.Empty;
  public string ToolTip { get; init; } = string.Empty;
}

/// <summary> Instructs the product container to switch to the tab with the given name. </summary>
[ExcludeFromCodeCoverage]
public class ChangeProductContainerTab
{
  public string TabName { get; init; } = string.Empty;
}

/// <summary> Event triggered when a RegisterCellViewModel is selected or deselected. </summary>
[ExcludeFromCodeCoverage]
public class RegisterTableSelectedCellChanged
{
  /// <summary>
  /// Either cell may be null: the previous one when nothing was selected before, the new one on
  /// deselection.
  /// </summary>
  public RegisterCellViewModel? PreviouslySelectedCell { get; init; }
  public RegisterCellViewModel? SelectedCell { get; init; }
}

/// <summary> Signal to show or hide the busy/waiting overlay </summary>
[ExcludeFromCodeCoverage]
public class BusyOverlay()
{
  /// <summary>
  /// Message defaults to empty, so a hide signal needs no text.
  /// </summary>
  public bool IsVisible { get; init; }
  public string Message { get; init; } = string.Empty;
}

/// <summary> Instructs the current view to enter the wizard mode. </summary>
[ExcludeFromCodeCoverage]
public class PrepareWizard;

/// <summary> Event signature to check if a package is compatible with the current version. </summary>
[ExcludeFromCodeCoverage]
public class UpdaterCheckCompatibility
{
  public PackageViewModel? Package { get; init; }
}
