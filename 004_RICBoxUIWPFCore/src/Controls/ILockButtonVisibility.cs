namespace RICBox.UI.WPF.Core.Controls;

/// <summary>
/// A data field control that can show a button to lock and unlock its field.
/// </summary>
public interface ILockButtonVisibility
{
	bool ShowLockButton { get; set; }
}
