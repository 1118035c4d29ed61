/*
 * Resource keys for the custom screen selector templates, built from this type plus a name.
 */
using System.Windows;

namespace RICBox.UI.WPF.Core;

public static class ResourceKeys
{
	#region Custom Plugin Screen Selector

	#region Templates
	/// <summary>
	/// A new key is made on every read, but keys with the same type and id compare equal.
	/// </summary>
	public static ComponentResourceKey CustomScreenIconTemplate => new(typeof(ResourceKeys), "CustomScreenIconTemplate");
	public static ComponentResourceKey CustomScreenToolTipTemplate => new(typeof(ResourceKeys), "CustomScreenToolTipTemplate");
	public static ComponentResourceKey CustomScreenTitleTemplate => new(typeof(ResourceKeys), "CustomScreenTitleTemplate");
	#endregion
	#endregion
}
