/*
 * Drives the product container's side bar: static tab names mirrored from ProductContainer,
 * buttons supplied by the plugin context, and a menu of wizard screens. Context is read from
 * Parent on every access, so this view model must be hosted by a parent that implements
 * IHaveProductContext before any member that touches Context runs. Buttons are filled once, on
 * first activation, while wizard menu items are rebuilt on each activation. Tab changes go out as
 * ChangeProductContainerTab events. Both wizard commands publish PrepareWizard before asking the
 * navigation controller to open the wizard.
 */
using AsyncAwaitBestPractices.MVVM;
using JaldeVia.Core.Events;
using RICBox.Events;
using RICBox.UI.WPF.Core;
using RICBox.UI.WPF.Core.Plugins;
using JaldeVia.UI.WPF.Common.Command;
using JaldeVia.UI.WPF.Common.DialogScreens;
using Stylet;
using RICBox.UI.WPF.Core.BlockDiagrams;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RICBox.ViewModels
{
    /// <summary>
    /// Defines a view model type that has access to the <see cref="ProductPluginContext"/> object model.
    /// </summary>
    public class ProductContainerSideBarViewModel : Screen, IHaveProductContext
    {
        public BindableCollection<string> Buttons { get; } = []; // Fed from main product plugin context
        public BindableCollection<WizardScreenMenuItem> WizardScreenMenuItems { get; } = [];

        public RelayCommand GoToWizardScreenCommand { get; }

        /// <summary>
        /// Returns the context of the product plug-in.
        /// </summary>
        public ProductPluginContext Context
        {
            // A parent that does not implement the interface makes the cast throw
            // InvalidCastException. A null parent causes a NullReferenceException.
            get => ((IHaveProductContext)Parent).Context;
        }
        public static string ControlPanelTabName => ProductContainer.ControlPanelTabName;
        public static string PowerEstimateTabName => ProductContainer.PowerEstimateTabName;
        public static string WizardTabName => ProductContainer.WizardTabName;
        public static string ConfigurationTabName => ProductContainer.ConfigurationTabName;
        public static string RegistersTabName => ProductContainer.RegistersTabName;
        public static string CustomTabName => ProductContainer.CustomTabName;
        public static string BlockDiagramTabName => ProductContainer.BlockDiagramTabName;

        public ProductContainerSideBarViewModel(IEventAgg eventAggregator, INavigationController navigationController)
        {
            _eventAggregator = eventAggregator;
            _navigationController = navigationController;
            // The command ignores its parameter and always opens the wizard without naming a
            // screen.
            GoToWizardScreenCommand = new RelayCommand(delegate { GoToWizardScreen(); });
        }

        protected override void OnInitialActivate()
        {
            base.OnInitialActivate();

            // Filling only on the initial activation keeps re-activations from appending the same
            // buttons again.
            Buttons.AddRange(Context.GetContainerButtons());
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Runs on every activation; the items are rebuilt from the context's current wizard screens.
            WizardScreenMenuItems.Clear();
            // Each item routes its command to GoToSpecificWizardScreen. The lazy Select is
            // enumerated once by AddRange.
            var menuItems = Context.WizardScreenNames.Select(x => new WizardScreenMenuItem(x, GoToSpecificWizardScreen));
            WizardScreenMenuItems.AddRange(menuItems);
        }

        public class WizardScreenMenuItem
        {
            public WizardScreenMenuItem(string name, Action<string> commandHandler)
            {
                Name = name;
                // The handler receives the command parameter, not Name, so the view must pass the
                // screen name as the parameter for navigation to target that screen.
                Command = new AsyncCommand<string>(execute: async s =>
                {
                    commandHandler(s!);
                    // The handler runs synchronously; awaiting a completed task only satisfies the
                    // async signature.
                    await Task.CompletedTask;
                });
            }

            public string Name { get; }
            public IAsyncCommand<string> Command { get; }
        }

        public void ChangeTab(string name)
        {
            _eventAggregator.Publish(new ChangeProductContainerTab { TabName = name });
        }

        public void GoToWizardScreen()
        {
            _eventAggregator.Publish(new PrepareWizard());
            _navigationController.NavigateToWizard(Context);
        }

        public void GoToSpecificWizardScreen(string screenName)
        {
            _eventAggregator.Publish(new PrepareWizard());
            // Same order as GoToWizardScreen, but the navigation controller is also given the
            // screen to open.
            _navigationController.NavigateToWizard(Context, screenName);
        }

        private readonly IEventAgg _eventAggregator;
        private readonly INavigationController _navigationController;
    }
}
