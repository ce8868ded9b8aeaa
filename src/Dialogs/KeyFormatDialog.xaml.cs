/*
 * Edits one key format string and accepts it only if string.Format can apply it to a single
 * argument.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GarvoVio.Helpers;
using GarvoVio.Properties;

namespace GarvoVio.Dialogs;

public partial class KeyFormatDialog : Window
{
    public KeyFormatDialog()
    {
        InitializeComponent();
    }

    public string KeyFormat
    {
        get => txtKeyFormat.Text;
        set => txtKeyFormat.Text = value;
    }

    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // A format such as "{0}" yields "a", while "{1}" or an unmatched brace throws, so the
            // error is shown and DialogResult stays unset.
            _ = string.Format(KeyFormat, "a");
        }
        catch (Exception ex)
        {
            MessageBoxEx.Show(this, LanguageResource.Value("KeyFormatError") + "\n" + ex.Message, LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }
        DialogResult = true;
    }
}
