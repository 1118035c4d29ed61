/*
 * Every public method goes through Show<T>, which sets up the dialog, shows it modally on the UI
 * thread and returns the dialog only when the user accepted. The callers then read FileName or
 * FileNames, or pass on null.
 */
using System.Windows;
using JaldeVia.Core;
using Microsoft.Win32;

namespace JaldeVia.UI.WPF.Common;

/// <summary>
/// IIODialogService with the WPF file dialogs, shown on the UI thread; a cancelled dialog gives null.
/// </summary>
public class IODialogService : IIODialogService
{
    public string? ShowOpenDialog(string title, string? fileName = null, string? filter = null, string? initialDirectory = null, object? owner = null)
    {
        return Show(new OpenFileDialog(), title, fileName, filter, initialDirectory, owner)?.FileName;
    }

    public string? ShowSaveDialog(string title, string? fileName = null, string? filter = null, string? initialDirectory = null, object? owner = null)
    {
        return Show(new SaveFileDialog(), title, fileName, filter, initialDirectory, owner)?.FileName;
    }

    public string[]? ShowOpenMultipleDialog(string title, string? filter = null)
    {
        return Show(new OpenFileDialog { Multiselect = true }, title, null, filter, null, null)?.FileNames;
    }

    private static T? Show<T>(T dialog, string title, string? fileName, string? filter, string? initialDirectory, object? owner)
        where T : FileDialog
    {
        dialog.Title = title;
        // A null file name becomes empty, so the dialog opens with no preset name.
        dialog.FileName = fileName ?? string.Empty;
        // A null filter or directory leaves the dialog's own default in place.
        if (filter != null)
            dialog.Filter = filter;
        if (initialDirectory != null)
            dialog.InitialDirectory = initialDirectory;

        bool? accepted = null;
        // OnUIThreadSync waits until the dialog closes, so accepted is set before it is read. An
        // owner that is not a Window is ignored, and the dialog is shown unowned.
        Stylet.Execute.OnUIThreadSync(() => accepted = owner is Window window ? dialog.ShowDialog(window) : dialog.ShowDialog());
        // ShowDialog gives a bool?, and both false and null give null here.
        return accepted == true ? dialog : null;
    }
}
