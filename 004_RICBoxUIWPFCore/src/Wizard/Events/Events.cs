/*
 * Event message classes: one carries a required screen name, and two carry no data and only signal
 * by their type.
 */
using System.Diagnostics.CodeAnalysis;

namespace RICBox.UI.WPF.Core.Wizard.Events
{
    [ExcludeFromCodeCoverage]
    public class GoToScreen
    {
        public required string Name { get; init; }
    }

    [ExcludeFromCodeCoverage]
    public class WizardFinished { }

    [ExcludeFromCodeCoverage]
    public class WizardCanceled { }

}
