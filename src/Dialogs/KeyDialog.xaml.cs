/*
 * Asks for a new resource key and closes with DialogResult true only when DataTable.KeyCheck
 * reports no clash. The caller reads Key, SetKeyValue and AddClose afterwards, and AddClose tells
 * the two confirming buttons apart.
 */
using System.Windows;
using System.Windows.Input;
using GarvoVio.Helpers;
using GarvoVio.Models;
using GarvoVio.Properties;

namespace GarvoVio.Dialogs;

public partial class KeyDialog : Window
{
    public bool AddClose = false;

    public CultureResourceDataTable DataTable
    {
        get => (CultureResourceDataTable)DataContext;
        set => DataContext = value;
    }

    public string Key => txtKey.Text;

    public bool? SetKeyValue => cbSetValue.IsChecked;

    private KeyDialog() : base()
    {
        InitializeComponent();
    }

    public KeyDialog(CultureResourceDataTable dataTable) : this()
    {
        DataTable = dataTable;
    }

    /// <summary>
    /// When DataTable.KeyCheck is true for the typed key, shows a message and returns false so the
    /// dialog stays open. Both confirming handlers call it first.
    /// </summary>
    bool KeyCheck()
    {
        if (DataTable.KeyCheck(Key, null))
        {
            MessageBoxEx.Show(this, LanguageResource.Value("ExistKey"), LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
            return false;
        }
        return true;
    }

    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
        if (!KeyCheck()) return;
        DialogResult = true;
    }

    private void btnAddClose_Click(object sender, RoutedEventArgs e)
    {
        if (!KeyCheck()) return;
        AddClose = true;
        DialogResult = true;
    }
}
