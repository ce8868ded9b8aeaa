using System.Reflection;
using System.Windows;

namespace GarvoVio.Dialogs;

/// <summary>
/// The program's name and version; OK, a cancel button, closes it.
/// </summary>
public partial class AboutDialog : Window
{
    public AboutDialog()
    {
        InitializeComponent();
        txtVersion.Text = Assembly.GetExecutingAssembly().GetName().Version?.ToString();
    }
}
