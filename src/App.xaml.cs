using System.Windows;

namespace GarvoVio;

/// <summary>
/// Starts the program with MainWindow, as App.xaml's StartupUri says.
/// </summary>
public partial class App : Application
{
}
