/*
 * Shows a live data field's value as centered text on a diagram, with a second data field
 * optionally driving the tooltip. When the base class reports a data field through
 * OnCanonicalNameChanged, the display text is written into Value. If TooltipCanonicalName is
 * blank, that same field is reused for the tooltip. If TooltipCanonicalName is set, OnAttached
 * looks it up in the product's DataFieldMap instead. Later Value changes on the field arrive
 * through OnDataFieldLivePropertyChanged and are re-rendered on the dispatcher thread.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using DevExpress.Diagram.Core;
using DevExpress.Utils.Serializing;
using DevExpress.Xpf.Diagram;
using NLog;
using RICBox.Core.ViewModels;
using RICBox.UI.WPF.Core;
using RICBox.UI.WPF.Core.Plugins;

namespace RICBox.UI.WPF.Diagrams.Tools;

public class DataFieldValueLabel : DataFieldContentItem
{
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    public const string ShapeId = "DataFieldValueLabel";
    public const string ShapeName = "Value Label";

    static DataFieldValueLabel()
    {
        // Registers the type with DiagramControl.ItemTypeRegistrator once, when the class is first
        // initialized.
        DiagramControl.ItemTypeRegistrator.Register(typeof(DataFieldValueLabel));
    }

    public DataFieldValueLabel()
    {
        Width = 100;
        Height = 30;
        BorderBrush = Brushes.Transparent;
        VerticalContentAlignment = VerticalAlignment.Center;
        TextAlignment = TextAlignment.Center;
    }

    #region Properties
    #region Value

    /// <summary>
    /// Display text, recomputed by SetValueFromDataField; unlike the two RICBox properties below,
    /// it carries no XtraSerializableProperty attribute.
    /// </summary>
    private string _value = "Value";

    public string Value
    {
        get => _value;
        set => Set(ref _value, value);
    }

    #endregion Value
    #region TooltipCanonicalName

    private string _tooltipCanonicalName;

    [XtraSerializableProperty]
    [DisplayName("Tooltip Canonical Name")]
    [Description("Bind the tooltip to the data field with this canonical name.")]
    [Category("RICBox")]
    public string TooltipCanonicalName
    {
        get => _tooltipCanonicalName;
        set => Set(ref _tooltipCanonicalName, value);
    }

    #endregion TooltipCanonicalName
    #region ShowOptionDisplayString

    private bool _showOptionDisplayString;

    [XtraSerializableProperty]
    [DisplayName("Show Option Display String")]
    [Description("Show the data field's option display string instead of its value. If the data field has no options or the value has no display string, the value will be displayed.")]
    [Category("RICBox")]
    public bool ShowOptionDisplayString
    {
        get => _showOptionDisplayString;
        set => Set(ref _showOptionDisplayString, value);
    }

    #endregion ShowOptionDisplayString
    #region ToolTipDataFieldLive

    /// <summary>
    /// A dependency property, so it can act as a binding source; its default is null, and
    /// OnDetached resets it to null.
    /// </summary>
    public static readonly DependencyProperty ToolTipDataFieldLiveProperty =
        DependencyProperty.Register(nameof(ToolTipDataFieldLive), typeof(IDataFieldLiveVM), typeof(DataFieldValueLabel),
            new FrameworkPropertyMetadata());

    public IDataFieldLiveVM ToolTipDataFieldLive
    {
        get => (IDataFieldLiveVM)GetValue(ToolTipDataFieldLiveProperty);
        set => SetValue(ToolTipDataFieldLiveProperty, value);
    }

    #endregion ToolTipDataFieldLive
    #endregion Properties

    protected override void OnAttached(DiagramControl diagram)
    {
        base.OnAttached(diagram);
        // Only an explicit tooltip name triggers a lookup; otherwise OnCanonicalNameChanged
        // supplies the tooltip field.
        if (!string.IsNullOrWhiteSpace(TooltipCanonicalName))
        {
            if (diagram.DataContext is IHaveProductContext ctxt)
            {
                // GetCanonicalName reads TooltipCanonicalName by reflection and prefixes the
                // device id, so "Temp" with DeviceId "D1" is looked up as "D1.Temp".
                var canonicalName = Helpers.GetCanonicalName(diagram, this, nameof(TooltipCanonicalName));
                // A null Context or Product makes the comparison with true fail, so that case is
                // logged the same way as a missing map entry.
                if (ctxt.Context?.Product?.DataFieldMap.TryGetValue(canonicalName, out var dataField) == true)
                    OnToolTipCanonicalNameChanged(dataField);
                else
                    _logger.Error("Diagram is unable to locate tooltip data field: " + canonicalName);
            }
            else
                _logger.Error("Diagram unable to resolve product context");
        }
    }

    protected override void OnDetached(DiagramControl diagram)
    {
        base.OnDetached(diagram);
        ToolTipDataFieldLive = null;
    }

    protected override void OnDataFieldLivePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        base.OnDataFieldLivePropertyChanged(sender, e);
        if (e.PropertyName == nameof(IDataFieldLiveVM.Value))
        {
            // Queued on the element's dispatcher because the notification may arrive off the UI
            // thread; a sender that is not an IDataFieldLiveVM becomes null and shows the
            // placeholder.
            Dispatcher.InvokeAsync(() => SetValueFromDataField(sender as IDataFieldLiveVM));
        }
    }

    protected override void OnCanonicalNameChanged(IDataFieldLiveVM dataField)
    {
        base.OnCanonicalNameChanged(dataField);
        SetValueFromDataField(dataField);
        // An explicit TooltipCanonicalName keeps the field resolved in OnAttached from being
        // overwritten here.
        if (string.IsNullOrWhiteSpace(TooltipCanonicalName))
            ToolTipDataFieldLive = dataField;
    }

    private void OnToolTipCanonicalNameChanged(IDataFieldLiveVM dataField)
    {
        ToolTipDataFieldLive = dataField;
    }

    private void SetValueFromDataField(IDataFieldLiveVM dataField)
    {
        if (dataField is null)
        {
            // Placeholder text, e.g. "Temp Value" when CanonicalName is "Temp".
            Value = CanonicalName + " " + nameof(Value);
        }
        else
        {
            if (ShowOptionDisplayString)
            {
                var display = dataField.ValueOptionString;
                // Falls back to the typed value when the option string is null or whitespace.
                Value = string.IsNullOrWhiteSpace(display) ? dataField.ValueAsTypeDisplay : display;
            }
            else
            {
                Value = dataField.ValueAsTypeDisplay;
            }
        }
    }
}
