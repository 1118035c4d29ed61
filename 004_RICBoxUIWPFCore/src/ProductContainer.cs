/*
 * Holds the names of the product view tabs, with DefaultButtons giving their fixed display order
 * and SupportedButtons the same names as a set for membership checks.
 */
namespace RICBox.UI.WPF.Core;

public static class ProductContainer
{
	public static string ControlPanelTabName => "Overview";

	public static string PowerEstimateTabName => "Power";

	public static string WizardTabName => "Wizard";

	public static string ConfigurationTabName => "Fields";

	public static string RegistersTabName => "Registers";

	public static string CustomTabName => "Custom";

	public static string BlockDiagramTabName => "Diagram";

	public static IReadOnlyCollection<string> SupportedButtons { get; }
	public static IReadOnlyList<string> DefaultButtons { get; }

	static ProductContainer()
	{
		DefaultButtons =
		[
			ControlPanelTabName, 
			PowerEstimateTabName, 
			WizardTabName, 
			ConfigurationTabName, 
			RegistersTabName, 
			CustomTabName, 
			BlockDiagramTabName
		];
		// Built from DefaultButtons, so the list must be assigned first.
		SupportedButtons = new HashSet<string>(DefaultButtons);
	}
}
