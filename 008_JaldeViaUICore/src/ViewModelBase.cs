/*
 * Gives view models a logger and keeps their event subscription in step with the services they
 * receive. Setting Ui hands its aggregator to EventAggregator, whose setter moves the subscription
 * from the old aggregator to the new one.
 */
using System;

using NLog;

using JaldeVia.Core.Events;
using JaldeVia.UI.Core.Services;
using JaldeVia.Core;

namespace JaldeVia.UI.Core
{
    /// <summary>
    /// An abstract base class for view models that provides logging and
    /// automatic registration with the event aggregator.
    /// </summary>
    public abstract class ViewModelBase : NotifiableObject, ICleanup, IHandleEvent
    {
        protected NLog.ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        public virtual void Cleanup()
        {
            EventAggregator?.Unsubscribe(this);
        }

        IUiServices _ui = null;
        IEventAgg _eventAggregator = null;
        public IUiServices Ui
        {
            get => _ui ?? UiServices.Default;
            set
            {
                _ui = value;
                // A null Ui leaves the current aggregator and its subscription in place.
                if (_ui != null) EventAggregator = _ui.EventAggregator;
            }
        }
        public IEventAgg EventAggregator
        {
            // Falling back to the default aggregator does not subscribe this object, though
            // Cleanup still unsubscribes from it.
            get => _eventAggregator ?? UiServices.Default?.EventAggregator;
            set
            {
                _eventAggregator?.Unsubscribe(this);
                _eventAggregator = value;
                _eventAggregator?.Subscribe(this);
            }
        }
    }
}
