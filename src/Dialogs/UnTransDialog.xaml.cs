/*
 * Lets the user review and delete entries of the Untrans string list stored in application
 * settings. The constructor copies the stored list into an observable collection that the list
 * control is bound to. Deletions change only that copy, and the OK handler writes it back and
 * saves.
 */
using GarvoVio.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GarvoVio.Dialogs;

/// <inheritdoc cref="UnTransDialog"/>
/// <remarks>未翻译字符排查</remarks>
public partial class UnTransDialog : Window
{
    /// <summary>
    /// 不翻译字符
    /// </summary>
    private readonly ObservableCollection<string> Untrans;
    public UnTransDialog()
    {
        InitializeComponent();

        //初始化
        Untrans = new(Settings.Default.Untrans.Cast<string>().ToList());
        cultureList.DataContext = Untrans;
        btnDelAll.IsEnabled = Untrans.Count > 0;
    }

    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
        // Clear followed by AddRange replaces the stored entries with the edited list, and Save
        // then persists them.
        Settings.Default.Untrans.Clear();
        Settings.Default.Untrans.AddRange(Untrans.ToArray());
        Settings.Default.Save();
        DialogResult = true;
    }

    private void btnDel_Click(object sender, RoutedEventArgs e)
    {
        if (cultureList.SelectedItem != null)
        {
            var Item = cultureList.SelectedItem.ToString();
            if (Item != null
                && MessageBoxEx.Show(this, LanguageResource.Format("DeleteCultureOK", Item), LanguageResource.Value("Confirm"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Untrans.Remove(Item);
                btnDelAll.IsEnabled = Untrans.Count > 0;
                // After the removal, the delete button stays enabled only if an item is still
                // selected.
                btnDel.IsEnabled = cultureList.SelectedItem != null;
            }
        }
    }

    private void btnDelAll_Click(object sender, RoutedEventArgs e)
    {
        if (MessageBoxEx.Show(this, LanguageResource.Value("ClearDataOK"), LanguageResource.Value("Confirm"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
        {
            Untrans.Clear();
            btnDelAll.IsEnabled = false;
            btnDel.IsEnabled = false;
        }
    }

    private void cultureList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        => btnDel.IsEnabled = true;
}
