/*
 * Base for diagram items bound to one live product data field. When the item is attached to a
 * diagram whose DataContext provides a product context, it builds a lookup key from its
 * CanonicalName property and assigns the matching field to DataFieldLive. Detaching sets it back
 * to null. Each change of DataFieldLive moves the PropertyChanged subscription from the old field
 * to the new one, and derived types react to field changes by overriding
 * OnDataFieldLivePropertyChanged.
 */
using DevExpress.Diagram.Core;
using NLog;
using JaldeVia.Core;
using RICBox.Core.ViewModels;
using RICBox.UI.WPF.Core;
using RICBox.UI.WPF.Core.Plugins;
using System.ComponentModel;
using System.Windows;

namespace RICBox.UI.WPF.Diagrams.Tools
{
    public abstract class DataFieldContentItem : RICBoxDiagramContentItem
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly BindingCache _bindingCache;

        public DataFieldContentItem()
            : base()
        {
            // One cache per instance, given this item and DataFieldLiveProperty as its only
            // property.
            _bindingCache = new BindingCache(this, new[] { DataFieldLiveProperty });
        }

        public static readonly DependencyProperty DataFieldLiveProperty =
            DependencyProperty.Register(nameof(DataFieldLive), typeof(IDataFieldLiveVM), typeof(DataFieldContentItem),
                new FrameworkPropertyMetadata(OnDataFieldLiveChanged));

        public IDataFieldLiveVM DataFieldLive
        {
            get => (IDataFieldLiveVM)GetValue(DataFieldLiveProperty);
            set => SetValue(DataFieldLiveProperty, value);
        }

        private static void OnDataFieldLiveChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is DataFieldContentItem item)
            {
                // Unsubscribing from the old field first means the item stops getting events from
                // a field it no longer shows. Either value may be null, which the helpers skip.
                item.UnregisterDataFieldLiveChangedEvents(e.OldValue as IDataFieldLiveVM);
                item.RegisterDataFieldLiveChangedEvents(e.NewValue as IDataFieldLiveVM);
            }
        }

        private void RegisterDataFieldLiveChangedEvents(IDataFieldLiveVM dataFieldLive)
        {
            if (dataFieldLive != null)
            {
                dataFieldLive.PropertyChanged += OnDataFieldLivePropertyChanged;
            }
        }

        private void UnregisterDataFieldLiveChangedEvents(IDataFieldLiveVM dataFieldLive)
        {
            if (dataFieldLive != null)
            {
                dataFieldLive.PropertyChanged -= OnDataFieldLivePropertyChanged;
            }
        }

        /// <summary>
        /// Empty by default; it runs on every PropertyChanged of the current field while that field
        /// is assigned.
        /// </summary>
        protected virtual void OnDataFieldLivePropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// The default just assigns the field, which triggers the subscription switch in
        /// OnDataFieldLiveChanged.
        /// </summary>
        protected virtual void OnCanonicalNameChanged(IDataFieldLiveVM dataField)
        {
            DataFieldLive = dataField;
        }

        private string _canonicalName;

        [DevExpress.Utils.Serializing.XtraSerializableProperty]
        [DisplayName("Canonical Name")]
        [Description("Bind this diagram item to the data field with this canonical name.")]
        [Category("RICBox")]
        public string CanonicalName
        {
            get => _canonicalName;
            set => Set(ref _canonicalName, value);
        }


        protected override void OnAttached(DevExpress.Xpf.Diagram.DiagramControl diagram)
        {
            base.OnAttached(diagram);

            if ((diagram.DataContext is IHaveProductContext ctx))
            {
                // The key comes from Helpers.GetCanonicalName, given the diagram, this item and
                // the property name, rather than from CanonicalName's value alone.
                var canonicalName = Helpers.GetCanonicalName(diagram, this, nameof(CanonicalName));
                IDataFieldLiveVM dataField = null;
                // A null Context or Product counts as a miss; the miss is logged, and
                // DataFieldLive keeps its current value.
                if(ctx.Context?.Product?.DataFieldMap.TryGetValue(canonicalName, out dataField) is true)
                {
                    OnCanonicalNameChanged(dataField);
                }
                else
                {
                    _logger.Error($"Diagram is unable to locate data field: {canonicalName}");
                }
            }
            else
            {
                _logger.Error("Diagram unable to resolve product context");
            }
        }

        protected override void OnDetached(DevExpress.Xpf.Diagram.DiagramControl diagram)
        {
            base.OnDetached(diagram);
            // Setting null runs OnDataFieldLiveChanged, which unsubscribes from the field so a
            // detached item receives no more of its events.
            DataFieldLive = null;
        }
    }
}
