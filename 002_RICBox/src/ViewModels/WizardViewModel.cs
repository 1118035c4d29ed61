/*
 * Hosts a product plugin's wizard screen together with a status bar child. On each activation it
 * subscribes to events and asks the context for the wizard screen again. Finishing the wizard, or
 * canceling it when a configuration already exists, sets IsNavigatingToProductContainer before
 * navigating to the product container, so CanCloseAsync skips the save prompt for that hand-off.
 * The flag is reset on deactivation. Canceling a new configuration asks for confirmation, then
 * goes home and unloads the plugin.
 */
namespace RICBox.ViewModels;

using System.Linq;
using System.Threading.Tasks;
using JaldeVia.Core;
using JaldeVia.Core.Events;
using RICBox.UI.WPF.Core.Plugins;
using RICBox.UI.WPF.Core.Services;
using RICBox.UI.WPF.Core.Wizard.Events;
using Stylet;

/// <summary>
/// Main container for all wizards.
/// </summary>
public class WizardViewModel : Conductor<IScreen>,
    IRequireProductContext,
    IHandleEvent<WizardCanceled>,
    IHandleEvent<WizardFinished>
{
    private readonly IEventAgg _eventAggregator;
    private readonly INavigationController _navigationController;
    private readonly IMessageBoxService _messageBoxService;
    private readonly IIODialogService _ioDialogService;
    private readonly IPluginService _pluginService;

    /// <summary>
    /// It is set just before moving to the product container and cleared on deactivation; while it
    /// is true, closing does not ask to save.
    /// </summary>
    protected internal bool IsNavigatingToProductContainer { get; set; }

    public WizardViewModel(IEventAgg eventAggregator, INavigationController navigationController, 
        IMessageBoxService messageBoxService, IIODialogService ioDialogService, IPluginService pluginService,
        ProductContainerStatusBarViewModel statusbarViewModel)
    {
        _eventAggregator = eventAggregator;
        _navigationController = navigationController;
        _messageBoxService = messageBoxService;
        _ioDialogService = ioDialogService;
        _pluginService = pluginService;
        StatusBarViewModel = statusbarViewModel;
    }

    protected override void OnInitialActivate()
    {
        base.OnInitialActivate();
        // The status bar is activated, deactivated and closed along with this conductor, and is
        // registered as an active child once on first activation.
        StatusBarViewModel.ConductWith(this);
        this.SetParentAndSetActive(new object[] { StatusBarViewModel }, true);
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        _eventAggregator.Subscribe(this);
        // The wizard screen is fetched again on every activation. ShowWizardPageNames is re-raised
        // because its value depends on the context's current screen names.
        ActiveItem = Context.GetWizardScreen();
        NotifyOfPropertyChange(() => ShowWizardPageNames);
    }
    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        _eventAggregator.Unsubscribe(this);
        IsNavigatingToProductContainer = false;
    }

    /// <inheritdoc/>
    public async override Task<bool> CanCloseAsync()
    {
        // The save prompt applies only to an existing configuration being closed by something
        // other than the hand-off to the product container; every other case uses the base check.
        if (Context.ConfigurationExists && !IsNavigatingToProductContainer)
        {
            return AskToSaveIfProductIsDirty();
        }
        else
        {
            return await base.CanCloseAsync();
        }
    }

    private bool AskToSaveIfProductIsDirty()
    {
        bool canClose = true;
        if (Context.Product.IsDirty)
        {
            // Yes saves and then closes, No closes without saving, and Cancel keeps the wizard
            // open. A clean product closes with no prompt.
            MessageBoxResult result = ProductHelpers.AskToSaveIfProductIsDirty(_messageBoxService);
            if (result == MessageBoxResult.Yes)
            {
                ProductHelpers.SaveSettings(Context, _ioDialogService, _eventAggregator);
            }
            canClose = (result != MessageBoxResult.Cancel);
        }
        return canClose;
    }

    /// <inheritdoc/>
    public void Handle(WizardCanceled e)
    {
        // Only confirm to cancel if new configuration
        if (Context.ConfigurationExists)
        {
            // The flag is set before navigating so the close check that follows does not prompt to
            // save.
            IsNavigatingToProductContainer = true;
            _navigationController.NavigateToProductContainer(Context);
        }
        else if (_messageBoxService.ShowQuestion(
            "All settings will be discarded. Are you sure you want to cancel?", "Cancel Wizard"))
        {
            // Navigation home happens before the plugin is unloaded, and the unload runs on the
            // calling thread.
            _navigationController.NavigateToHome();
            _pluginService.UnloadPlugin(Context);
        }
    }

    /// <inheritdoc/>
    public void Handle(WizardFinished e)
    {
        IsNavigatingToProductContainer = true;
        _navigationController.NavigateToProductContainer(Context);
    }

    public ProductPluginContext Context { get; set; } = default!;

    public ProductContainerStatusBarViewModel StatusBarViewModel { get; }

    public bool ShowWizardPageNames
    {
        // Reading this property refreshes the context's wizard screen names as a side effect. With
        // no context it returns true.
        get
        {
            if (Context is not null)
            {
                Context.UpdateWizardScreenNames();
                return Context.WizardScreenNames.Any();
            }
            return true;
        }
    }
}
