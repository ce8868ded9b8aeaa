using GarvoVio.Properties;

namespace GarvoVio.Helpers;

/// <summary>
/// The recently used folders, newest first, kept in Settings.FolderHistory.
/// </summary>
public static class FolderHistory
{
    /// <summary>Puts the folder first, once, keeps at most MaxHistory entries and saves.</summary>
    public static void AddFolder(string folder)
    {
        var history = Settings.Default.FolderHistory;
        history.Remove(folder);
        history.Insert(0, folder);
        while (history.Count > Settings.Default.MaxHistory)
            history.RemoveAt(history.Count - 1);
        Settings.Default.Save();
    }

    public static void RemoveFolder(string folder)
    {
        Settings.Default.FolderHistory.Remove(folder);
        Settings.Default.Save();
    }

    public static string TopFolder() => Settings.Default.FolderHistory.Count > 0 ? Settings.Default.FolderHistory[0] ?? "" : "";
}
