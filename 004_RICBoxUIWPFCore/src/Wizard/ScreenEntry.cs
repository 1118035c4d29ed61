/*
 * Pairs a wizard screen's display name with a factory; the conductor finds entries by that name
 * and calls the factory each time the screen is activated.
 */
using System.Diagnostics.CodeAnalysis;

namespace RICBox.UI.WPF.Core.Wizard;

[ExcludeFromCodeCoverage]
public class ScreenEntry<TContext>
{
	public string DisplayName { get; init; }
	
	public Func<IWizardScreen<TContext>> Factory { get; init; }

	public ScreenEntry(string displayName, Func<IWizardScreen<TContext>> factory)
	{
		DisplayName = displayName;
		Factory = factory;
	}
	public ScreenEntry()
	{
		
	}
}
