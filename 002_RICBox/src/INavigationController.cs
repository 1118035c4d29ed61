using Humanizer.Localisation;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;
using System;

namespace RICBox;

/// <summary>
/// Screen changes and dialogs are requested through this contract rather than by view models
/// creating screens themselves.
/// </summary>
public interface INavigationController
{
  /// <summary> Show the busy overlay using the default message </summary>
  void ShowBusyOverlay();
  /// <summary> Hide the busy overlay </summary>
  void HideBusyOverlay();

  void NavigateToHome();
  void NavigateToProductSelection();
  /// <summary>
  /// A null filename means no file is preselected for opening.
  /// </summary>
  void NavigateToOpenProject(string? filename = null);
  void NavigateToProductContainer(ProductPluginContext ctx);
  void NavigateToWizard(ProductPluginContext ctx);
  /// <summary>
  /// The overload with screenName starts the wizard at the named screen instead of its default.
  /// </summary>
  void NavigateToWizard(ProductPluginContext ctx, string screenName);
  void NavigateToToolContainer(ToolPluginContext ctx);

  void OpenAboutDialog();
  void OpenLogWindow();
  void OpenCliWindow(ProductPluginContext ctx);
  void OpenStatusMonitorWindow(ProductPluginContext ctx);
  void OpenConfigureConnectionDialog(ProductPluginContext ctx);
  void OpenImportProductKeyDialog();
  void OpenConfigurationManagerDialog(ProductPluginContext ctx);
  void OpenUpdaterDialog(string? searchQuery = null);
  void OpenUpdaterSettingsDialog();
  /// <summary>
  /// The denominator defaults to 1, so progress values can be divided by it without a zero check;
  /// onCancel may be null.
  /// </summary>
  void OpenDownloadProgressDialog(Progress<long> progress, string? message = null, long denominator = 1, Action? onCancel = null);
  void OpenExportWriteAllDialog(ProductPluginContext ctx);
}


/// <summary>
/// The delegate does the actual screen switching and overlay display that the controller asks for.
/// </summary>
public interface INavigationControllerDelegate
{
  void NavigateTo(IScreen screen);
  /// <summary> Show the busy overlay using the default message </summary>
  void ShowBusyOverlay();
  /// <summary> Hide the busy overlay </summary>
  void HideBusyOverlay();
}
