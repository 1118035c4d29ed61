namespace RICBox;

/// <summary>
/// In the root namespace, so every RICBox.* file sees it (004's wizard, 002's view models).
/// </summary>
public static class ObjectExtensions
{
	/// <summary>
	/// The object as <typeparamref name="T"/>, or null when it is not one.
	/// </summary>
	public static T? As<T>(this object? obj) where T : class => obj as T;
}
