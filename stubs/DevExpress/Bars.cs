// Stand-in for the bars library's toolbar: a WPF ToolBar holding buttons that raise ItemClick.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars;

public class ToolBarControl : ToolBar
{
    static ToolBarControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolBarControl), new FrameworkPropertyMetadata(typeof(ToolBar)));
    }
}

public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

public class ItemClickEventArgs : EventArgs
{
    public ItemClickEventArgs(BarButtonItem item) => Item = item;

    public BarButtonItem Item { get; }
}

public class BarButtonItem : Button
{
    public BarButtonItem()
    {
        SetResourceReference(StyleProperty, ToolBar.ButtonStyleKey);
    }

    public event ItemClickEventHandler? ItemClick;

    protected override void OnClick()
    {
        base.OnClick();
        ItemClick?.Invoke(this, new ItemClickEventArgs(this));
    }
}
