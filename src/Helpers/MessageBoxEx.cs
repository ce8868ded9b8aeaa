using System.Windows;

namespace GarvoVio.Helpers;

public static class MessageBoxEx
{
    /// <summary>A message box owned by <paramref name="owner"/>, so it stays over that window.</summary>
    public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        => MessageBox.Show(owner, text, caption, button, icon);
}
