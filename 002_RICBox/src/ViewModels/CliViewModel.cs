/*
 * Sends command lines typed by the user to the product's CLI interpreter and keeps the last output
 * and a short command history for the view. Context must be set before activation. While active,
 * the screen listens for plugin-unloading events and closes itself when its own product's plugin
 * is being unloaded.
 */
using JaldeVia.Core.Collections;
using JaldeVia.Core.Events;
using JaldeVia.Core.Plugins;
using JaldeVia.Core.Plugins.Events;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;

namespace RICBox.ViewModels
{
    public class CliViewModel
        : Screen,
          IRequireProductContext,
          IHandleEvent<PluginUnloading<ProductPluginContext, IProductPlugin>>
    {
        private readonly IEventAgg _eventAggregator;
        private string _lastOutput;

        /// <summary>
        /// Holds up to 25 entries. Each command is pushed before it is interpreted, so it is
        /// recorded even if interpretation throws.
        /// </summary>
        public CircularBuffer<string> CommandHistory { get; } = new(25);
        public ProductPluginContext Context { get; set; }

        public CliViewModel(IEventAgg eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            if (Context is null)
            {
                throw new InvalidOperationException(
                    $"This view model requires product context but it is null");
            }

            _eventAggregator.Subscribe(this);
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            _eventAggregator.Unsubscribe(this);
        }

        public void Handle(PluginUnloading<ProductPluginContext, IProductPlugin> e)
        {
            // Unloading events that carry another product's context are ignored.
            if (Context != e.Context)
            {
                return;
            }

            // The close is posted to the UI thread and not awaited, so the handler returns at
            // once.
            Execute.OnUIThreadAsync(() => RequestClose());
        }

        public async Task InterpretCommand(string userInput)
        {
            CommandHistory.PushBack(userInput);
            // Interpretation runs on a thread-pool thread so the UI is not blocked. The setter
            // then raises the change notification for the output.
            LastOutput = await Task.Run(() => Context.Product.CliInterpreter.Interpret(userInput));
        }

        public string LastOutput
        {
            get => _lastOutput;
            set
            {
                _lastOutput = value;
                NotifyOfPropertyChange(() => LastOutput);
            }
        }
    }
}
