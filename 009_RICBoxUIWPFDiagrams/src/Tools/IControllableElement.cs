/*
 * Declares the settable ElementName that the RICBox diagram base classes implement and register
 * under when attached.
 */
using System.ComponentModel;

namespace RICBox.UI.WPF.Diagrams.Tools;

public interface IControllableElement
{
    [DisplayName("Element Name")]
    [Description("This name is used by the python driver to control the UI element.")]
    [Category("RICBox")]
    public string ElementName { get; set; }
}
