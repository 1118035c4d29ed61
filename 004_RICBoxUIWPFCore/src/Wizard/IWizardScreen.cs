namespace RICBox.UI.WPF.Core.Wizard;

/// <summary>
/// A page of a <see cref="WizardConductor{TContext}"/>; the conductor shows it, so it must also be a Stylet IScreen.
/// </summary>
public interface IWizardScreen<out TContext>
{
	TContext Context { get; }

	IList<string> Notes { get; }

	bool ShowNotes { get; }
}
