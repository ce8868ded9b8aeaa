// Stand-in for Microsoft.WindowsAPICodePack.Dialogs, which NuGet here does not serve: the folder
// picker that ResSelectDialog calls, handing on to WPF's own Microsoft.Win32.OpenFolderDialog.
using System.Windows;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs;

public enum CommonFileDialogResult
{
    Ok,
    Cancel,
}

public class CommonOpenFileDialog
{
    public string Title { get; set; } = "";

    /// <summary>Accepted for its callers; OpenFolderDialog has no such option.</summary>
    public bool RestoreDirectory { get; set; }

    /// <summary>Accepted for its callers; this stand-in picks folders only.</summary>
    public bool IsFolderPicker { get; set; }

    public string? FileName { get; private set; }

    public CommonFileDialogResult ShowDialog(Window owner)
    {
        var dialog = new OpenFolderDialog { Title = Title };
        if (dialog.ShowDialog(owner) != true)
            return CommonFileDialogResult.Cancel;
        FileName = dialog.FolderName;
        return CommonFileDialogResult.Ok;
    }
}
