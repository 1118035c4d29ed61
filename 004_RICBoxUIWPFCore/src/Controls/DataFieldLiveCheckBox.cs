using RICBox.Core.ViewModels;
using RICBox.UI.WPF.Core.Plugins;
using System.Windows;
using System.Windows.Controls;

namespace RICBox.UI.WPF.Core.Controls
{
    /// <summary>
    /// Identifies a checkbox that supports pinning with its extended template
    /// </summary>
    [TemplatePart(Name = PART_LockButton, Type = typeof(Button))]
    public class DataFieldLiveCheckBox : CheckBox, ILockButtonVisibility
    {
        static DataFieldLiveCheckBox()
        {
            DataFieldLiveProperty = DependencyProperty.Register(nameof(DataFieldLive), typeof(IDataFieldLiveVM), typeof(DataFieldLiveCheckBox));
            // Defaults to true; any later change, including the one made on Loaded, marks it as
            // overridden.
            ShowLockButtonProperty = DependencyProperty.Register(nameof(ShowLockButton), typeof(bool), typeof(DataFieldLiveCheckBox), new PropertyMetadata(true, OnShowLockButtonChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataFieldLiveCheckBox), new FrameworkPropertyMetadata(typeof(DataFieldLiveCheckBox)));
        }

        public DataFieldLiveCheckBox()
        {
            // The cache is created in the constructor because the static DataFieldLiveProperty
            // must already be registered.
            _bindingCache = new BindingCache(this, new DependencyProperty[] { DataFieldLiveProperty });
            Loaded += DataFieldLiveCheckBox_Loaded;
        }

        private const string PART_LockButton = "PART_LockButton";
        private Button? _lockButton;
        private ProductPluginContext? _productPluginContext;
        private bool _showLockButtonOverridden;

        //Bindings to the ProductPluginContext need to go here instead of the LockButton so that we get the most recent data (i.e. main tab -> about -> instruments -> go to main tab)
        //If this is done on the LockButton, then it will always be the same as when the tab is created
        private readonly BindingCache _bindingCache;

        public static readonly DependencyProperty DataFieldLiveProperty;
        public static readonly DependencyProperty ShowLockButtonProperty;

        private void DataFieldLiveCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The context is looked up once and kept for later Loaded events.
            if (_productPluginContext == null)
            {
                _productPluginContext = RICBoxVisualTree.FindProductPluginContext(this);
            }

            // The host setting applies only while ShowLockButton has never been set, so a value set
            // in XAML wins, even one equal to the default.
            if (_productPluginContext != null && !_showLockButtonOverridden
                && DependencyPropertyHelper.GetValueSource(this, ShowLockButtonProperty).BaseValueSource == BaseValueSource.Default)
            {
                // Setting this gives the property a value of its own, so the host value is also
                // applied at most once.
                ShowLockButton = !_productPluginContext.HostConfiguration.HideLockButtons;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template may lack the part, in which case the checkbox works without a lock
            // button.
            _lockButton = Template.FindName(PART_LockButton, this) as Button;
            if (_lockButton != null)
            {
                // If the template is applied again, the new button gets its own handler; the old
                // one keeps its handler.
                _lockButton.Click += LockButton_Click;
            }
        }

        private void LockButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no data field is bound.
            if (DataFieldLive != null)
            {
                if (DataFieldLive.IsLocked)
                {
                    DataFieldLive.Unlock();
                }
                else
                {
                    DataFieldLive.Lock();
                }
            }
        }

        public IDataFieldLiveVM DataFieldLive
        {
            get { return (IDataFieldLiveVM)GetValue(DataFieldLiveProperty); }
            set { SetValue(DataFieldLiveProperty, value); }
        }

        public bool ShowLockButton
        {
            get { return (bool)GetValue(ShowLockButtonProperty); }
            set { SetValue(ShowLockButtonProperty, value); }
        }

        private static void OnShowLockButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataFieldLiveCheckBox)d)._showLockButtonOverridden = true;
        }
    }
}
