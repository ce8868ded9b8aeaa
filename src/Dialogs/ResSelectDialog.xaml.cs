/*
 * Lets the user pick the folder and base file name for resource files, backed by the folder
 * history kept in Settings. The combo box lists Settings.Default.FolderHistory, and both fields
 * start from the last used folder and file. In load mode OK requires an existing folder that holds
 * matching files; in save mode it creates the folder instead. On success the folder joins the
 * history, the last folder and file are stored, Settings are saved and the dialog closes with
 * DialogResult true.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;
using GarvoVio.Helpers;
using GarvoVio.Models;
using GarvoVio.Properties;

namespace GarvoVio.Dialogs;

/// <summary>
/// ResSelectDialog.xaml の相互作用ロジック
/// </summary>
public partial class ResSelectDialog : Window
{
    public string BaseFolder
    {
        get => cmbBaseFolder.Text;
        set => cmbBaseFolder.Text = value;
    }

    public string BaseFile
    {
        get => txtBaseFile.Text;
        private set => txtBaseFile.Text = value;
    }

    /// <summary>
    /// When false, OK checks that the folder and files exist; when true, it creates the folder
    /// instead.
    /// </summary>
    public bool isSaveMode { get; set; }

    public ResSelectDialog() : base()
    {
        InitializeComponent();
        UpdateBaseFolderList();

        BaseFolder = Settings.Default.lastBaseFolder;
        BaseFile = Settings.Default.lastBaseFile;
    }

    /// <summary>
    /// Rebuilds the combo box entries from the saved history and skips null entries.
    /// RemoveFolderHistory calls it again after removing a folder.
    /// </summary>
    void UpdateBaseFolderList()
    {
        cmbBaseFolder.Items.Clear();
        foreach (var folder in Settings.Default.FolderHistory)
        {
            if (folder != null)
                cmbBaseFolder.Items.Add(folder);
        }
    }

    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
        if (!isSaveMode)
        {
            if (string.IsNullOrEmpty(BaseFolder))
            {
                MessageBoxEx.Show(this, LanguageResource.Value("FolderEmpty"), LanguageResource.Value("FolderError"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            else if (!Directory.Exists(BaseFolder))
            {
                MessageBoxEx.Show(this, LanguageResource.Value("FolderNotExist"), LanguageResource.Value("FolderError"), MessageBoxButton.OK, MessageBoxImage.Information);
                // Whether the rejected folder is also dropped from history depends on the setting
                // checked in RemoveFolderHistory.
                RemoveFolderHistory(BaseFolder);
                return;
            }
            else
            {
                // The pattern is the base name, a dot, any text, then .xaml, so with BaseFile
                // "Strings" a file like "Strings.en.xaml" matches.
                if (Directory.GetFiles(BaseFolder, BaseFile + ".*.xaml").Length == 0)
                {
                    MessageBoxEx.Show(this, LanguageResource.Value("FileNotExist"), LanguageResource.Value("FileError"), MessageBoxButton.OK, MessageBoxImage.Information);
                    RemoveFolderHistory(BaseFolder);
                    return;
                }
            }
        }
        else
        {
            // CreateDirectory also creates missing parent folders, so a nested path typed in save
            // mode is made in one step. An empty or invalid path is shown as a message and the
            // dialog stays open.
            try
            {
                if (!Directory.Exists(BaseFolder))
                    Directory.CreateDirectory(BaseFolder);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(this, ex.Message, LanguageResource.Value("FolderError"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
        }

        // Reached only after the checks of the chosen mode pass; each early return above keeps the
        // dialog open.
        FolderHistory.AddFolder(BaseFolder);
        Settings.Default.lastBaseFolder = BaseFolder;
        Settings.Default.lastBaseFile = BaseFile;
        Settings.Default.Save();
        DialogResult = true;
    }

    /// <summary>
    /// Acts only when DeleteFromFolderHistory is on. It removes the folder, refreshes the combo
    /// box, and shows the top history entry in place of the rejected folder.
    /// </summary>
    void RemoveFolderHistory(string folder)
    {
        if (Settings.Default.DeleteFromFolderHistory)
        {
            FolderHistory.RemoveFolder(folder);
            UpdateBaseFolderList();
            BaseFolder = FolderHistory.TopFolder();
        }
    }

    private void btnFolder_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new CommonOpenFileDialog()
        {
            Title = LanguageResource.Value("SelectFolder"),
            RestoreDirectory = true,
            IsFolderPicker = true,
        };

        if (dialog.ShowDialog(this) == CommonFileDialogResult.Ok)
        {
            // The picked folder is stored as the last folder and saved at once, even if the dialog
            // is later cancelled.
            BaseFolder = dialog.FileName ?? "";
            Settings.Default.lastBaseFolder = BaseFolder;
            Settings.Default.Save();
        }
    }

    private void cmbBaseFolder_PreviewDragOver(object sender, DragEventArgs e)
    {
        // Shows the copy effect only for dropped files or folders; other data gets no drop effect.
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }
        else
        {
            e.Effects = DragDropEffects.None;
        }
    }

    private void cmbBaseFolder_Drop(object sender, DragEventArgs e)
    {
        // Only the first dropped path counts. A folder is used as is, a file gives its containing
        // folder, and anything else shows the error message.
        string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop, false);
        if (fileNames.Length > 0)
        {
            if (Directory.Exists(fileNames[0]))
            {
                cmbBaseFolder.Text = fileNames[0];
            }
            else if (File.Exists(fileNames[0]))
            {
                cmbBaseFolder.Text = Path.GetDirectoryName(fileNames[0]);
            }
            else
            {
                MessageBoxEx.Show(this, (string)Resources["DropFolderError"], LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
    }

}
