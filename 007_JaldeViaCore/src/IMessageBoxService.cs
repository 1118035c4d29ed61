namespace JaldeVia.Core;

public enum MessageBoxResult
{
    None = 0,
    OK = 1,
    Cancel = 2,
    Yes = 6,
    No = 7
}

public enum MessageBoxButton
{
    OK = 0,
    YesNoCancel = 3,
    YesNo = 4
}

public enum MessageBoxImage
{
    None = 0,
    Error = 16,
    Question = 32,
    Warning = 48,
    Information = 64
}

/// <summary>
/// Message boxes and the busy cursor.
/// </summary>
public interface IMessageBoxService
{
    void Cursor(bool busy);

    void ShowAlert(string text, string caption);

    void ShowError(string text, string caption);

    void ShowMessage(string text, string caption);

    MessageBoxResult ShowMessage(string text, string caption, MessageBoxButton buttons, MessageBoxImage icon,
        MessageBoxResult defaultResult, MessageBoxResult cancelResult);

    /// <summary>
    /// True when the user answers yes.
    /// </summary>
    bool ShowQuestion(string text, string caption);
}

/// <summary>
/// File open and save dialogs; each returns null when cancelled.
/// </summary>
public interface IIODialogService
{
    string? ShowOpenDialog(string title, string? fileName = null, string? filter = null, string? initialDirectory = null, object? owner = null);

    string? ShowSaveDialog(string title, string? fileName = null, string? filter = null, string? initialDirectory = null, object? owner = null);

    string[]? ShowOpenMultipleDialog(string title, string? filter = null);
}
