/*
 * Hosts one diagram screen as a sidebar tab. On first activation it builds the diagram view model
 * from the injected factory and loads it with the diagram XML from the product context that the
 * parent supplies.
 */
using System.Windows.Controls;
using JaldeVia.UI.Core;
using RICBox.Core;
using RICBox.UI.WPF.Core.Plugins;
using RICBox.UI.WPF.Diagrams.ViewModels;
using Stylet;

namespace RICBox.ViewModels;

public class BlockDiagramViewModel : Conductor<DiagramViewModel>, IHaveProductContext
{
    private readonly Func<DiagramViewModel> _diagramFunc;

    public BlockDiagramViewModel(Func<DiagramViewModel> diagramFunc)
    {
        DisplayName = ProductContainerSideBarViewModel.BlockDiagramTabName;
        _diagramFunc = diagramFunc;
    }

    /// <summary>
    /// The context is read from the parent on every access, so the parent must implement
    /// IHaveProductContext before this is used.
    /// </summary>
    public ProductPluginContext Context =>
        (Parent as IHaveProductContext).Context;

    protected override void OnInitialActivate()
    {
        base.OnInitialActivate();

        var diagramVM = _diagramFunc();

        ActiveItem = diagramVM;
        ActiveItem.DiagramXml = Context.DiagramXml;
    }
}
