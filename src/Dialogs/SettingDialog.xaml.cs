/*
 * Edits the application settings: the constructor copies Settings.Default into the controls, and
 * OK copies them back and saves. The folder history and key format lists are edited as
 * ObservableCollection copies, which replace the stored lists only on OK. Key formats are added
 * and edited through KeyFormatDialog. The Edit and Delete buttons follow the list selection, and
 * the MaxHistory box takes typed digits only.
 */
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Input;
using GarvoVio.Helpers;
using GarvoVio.Properties;

namespace GarvoVio.Dialogs;

/// <summary>
/// Interaction logic for SettingDialog.xaml
/// </summary>
public partial class SettingDialog : Window
{
    string? SelectedPath => (string?)FolderHistory.SelectedItem;

    public SettingDialog() : base()
    {
        InitializeComponent();

        // Starts disabled because no history folder is selected yet;
        // FolderHistory_SelectionChanged enables it.
        btnDelete.IsEnabled = false;

        // One setting drives two check states: with CultureFileDelete true, the delete box is
        // checked and the rename box unchecked, and the other way round.
        CultureDelFileRename.IsChecked = !(CultureDelFileDelete.IsChecked = Settings.Default.CultureFileDelete);

        var items = new ObservableCollection<string>();
        foreach (var format in Settings.Default.CopyFormats)
        {
            if (format != null)
                items.Add(format);
        }
        KeyFormatList.ItemsSource = items;

        MaxHistory.Text = Settings.Default.MaxHistory.ToString("G");

        items = new();
        foreach (var folder in Settings.Default.FolderHistory)
        {
            if (folder != null)
                items.Add(folder);
        }
        FolderHistory.ItemsSource = items;

        Get.IsChecked = Settings.Default.GasTypeGet; Post.IsChecked = !Settings.Default.GasTypeGet;
        // With UseUntrans true, UnsupportNoUse gets false and UnsupportUse gets true. OK reads
        // back only UnsupportUse.
        UnsupportUse.IsChecked = !(UnsupportNoUse.IsChecked = !Settings.Default.UseUntrans);

        GASUrl.Text = Settings.Default.GasUrl;
        BaseFile.Text = Settings.Default.lastBaseFile;
        AddUnsupportCultureList.IsChecked = Settings.Default.AddUnsupportCultureList;
    }

    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
        Settings.Default.CultureFileDelete = CultureDelFileDelete.IsChecked ?? false;
        // A value that fails to parse keeps the old setting. Input is limited to digits, but empty
        // text or a number above Int32.MaxValue, such as 3000000000, fails TryParse.
        if (int.TryParse(MaxHistory.Text, out var maxHistory))
            Settings.Default.MaxHistory = maxHistory;

        var items = (ObservableCollection<string>)FolderHistory.ItemsSource;
        // The stored list is cleared and refilled in the edited order. Removed entries are
        // dropped, and null entries skipped at load do not return.
        Settings.Default.FolderHistory.Clear();
        foreach (var item in items)
        {
            Settings.Default.FolderHistory.Add(item);
        }

        var formats = (ObservableCollection<string>)KeyFormatList.ItemsSource;
        Settings.Default.CopyFormats.Clear();
        foreach (var item in formats)
        {
            Settings.Default.CopyFormats.Add(item);
        }

        Settings.Default.GasTypeGet = Get.IsChecked ?? false;
        Settings.Default.UseUntrans = UnsupportUse.IsChecked ?? false;
        Settings.Default.GasUrl = GASUrl.Text;
        Settings.Default.lastBaseFile = BaseFile.Text;
        Settings.Default.AddUnsupportCultureList = AddUnsupportCultureList.IsChecked ?? false;

        Settings.Default.Save();

        DialogResult = true;
    }

    private void btnDelete_Click(object sender, RoutedEventArgs e)
    {
        // Removes the selected folder from the edited list. If it is the current last folder, that
        // setting is cleared in Settings.Default at once, not on OK.
        if (-1 < FolderHistory.SelectedIndex)
        {
            var items = (ObservableCollection<string>)FolderHistory.ItemsSource;
            if (SelectedPath is not null)
            {
                //現在のフォルダならば取り消し
                if (SelectedPath.CompareTo(Settings.Default.lastBaseFolder) == 0)
                {
                    Settings.Default.lastBaseFolder = string.Empty;
                }
                items.Remove(SelectedPath);
            }
            if (items.Count == 0) btnDelete.IsEnabled = false;
        }
        // Removing the selected item normally leaves no selection, so the button stays disabled
        // until another folder is picked.
        if (FolderHistory.SelectedIndex < 0) btnDelete.IsEnabled = false;
    }

    private void FolderHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        btnDelete.IsEnabled = true;
    }

    private void MaxHistory_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // IsMatch is true if any digit appears in the text, so a single typed letter is rejected.
        Regex regex = new Regex("[0-9]");
        e.Handled = !regex.IsMatch(e.Text);
    }

    private void MaxHistory_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        // Paste is cancelled so that pasted text cannot get past the digit filter in
        // PreviewTextInput.
        if (e.Command == ApplicationCommands.Paste)
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// ハイパーリンク遷移処理
    /// </summary>
    private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
    {
        // The link target is handed to the shell, which opens it with the system's default
        // handler.
        Process.Start(new ProcessStartInfo()
        {
            //WPFではデフォルトでフォルダが開いてしまうので
            UseShellExecute = true,
            FileName = e.Uri.ToString()
        });
    }

    private void btnUntransClear_Click(object sender, RoutedEventArgs e)
    {
        var dlg = new UnTransDialog();
        dlg.Owner = this;
        dlg.ShowDialog();
    }

    private void btnNewForm_Click(object sender, RoutedEventArgs e)
    {
        var dlg = new KeyFormatDialog();
        dlg.Owner = this;
        if (dlg.ShowDialog() == true)
        {
            ((ObservableCollection<string>)KeyFormatList.ItemsSource).Add(dlg.KeyFormat);
        }
    }

    /// <summary>
    /// Shared by the Edit button and double-click. It does nothing without a selection and replaces
    /// the entry only when the dialog returns true.
    /// </summary>
    private void EditForm()
    {
        if (KeyFormatList.SelectedIndex < 0) return;
        var dlg = new KeyFormatDialog();
        dlg.Owner = this;
        dlg.KeyFormat = (string?)KeyFormatList.SelectedItem ?? string.Empty;
        if (dlg.ShowDialog() == true)
        {
            // Write the new text at the selected index first: selecting a text not yet in the list
            // clears the selection, and replacing the entry drops it, so it is selected afterwards.
            ((ObservableCollection<string>)KeyFormatList.ItemsSource)[KeyFormatList.SelectedIndex] = dlg.KeyFormat;
            KeyFormatList.SelectedItem = dlg.KeyFormat;
        }
    }

    private void btnFormEdit_Click(object sender, RoutedEventArgs e)
    {
        EditForm();
    }

    private void btnFormDelete_Click(object sender, RoutedEventArgs e)
    {
        // After confirmation the selected format is removed. Edit is disabled because nothing
        // stays selected, and Delete is disabled only once the list is empty.
        if (-1 < KeyFormatList.SelectedIndex)
        {
            var message = LanguageResource.Format("DeleteOK", KeyFormatList.SelectedItem);
            if (MessageBoxEx.Show(this, message, LanguageResource.Value("Confirm"), MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                var items = (ObservableCollection<string>)KeyFormatList.ItemsSource;
                items.RemoveAt(KeyFormatList.SelectedIndex);
                if (items.Count == 0) btnFormDelete.IsEnabled = false;
                btnFormEdit.IsEnabled = false;
            }
        }
        // Also covers a click with no selection, such as the state left by the removal above.
        if (KeyFormatList.SelectedIndex < 0)
        {
            btnFormDelete.IsEnabled = false;
            btnFormEdit.IsEnabled = false;
        }
    }

    private void KeyFormatList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Both buttons follow the selection: enabled for any index from 0 up, disabled at -1.
        btnFormEdit.IsEnabled = btnFormDelete.IsEnabled = -1 < KeyFormatList.SelectedIndex;
    }

    private void KeyFormatList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        EditForm();
    }
}
