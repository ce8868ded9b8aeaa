/*
 * Runs FolderHistory through adds, a repeated folder, trimming and removals on the shared
 * Settings.Default.
 */
using System.Collections.Specialized;
using System.Linq;
using GarvoVio.Helpers;
using GarvoVio.Properties;

namespace GarvoVio.Tests;

public class FolderHistoryTests
{
    [Fact]
    public void AddFolder_PutsTheFolderFirstOnceAndKeepsAtMostMaxHistory()
    {
        // As MainWindow does when the setting holds no history yet.
        Settings.Default.FolderHistory = new StringCollection();
        Settings.Default.MaxHistory = 3;

        // Trace: a, b, c gives c,b,a; a again moves to the front, giving a,c,b; d gives d,a,c,b,
        // trimmed to three as d,a,c.
        foreach (var folder in new[] { "a", "b", "c", "a", "d" })
            FolderHistory.AddFolder(folder);

        Assert.Equal(["d", "a", "c"], Settings.Default.FolderHistory.Cast<string>());

        FolderHistory.RemoveFolder("d");
        Assert.Equal("a", FolderHistory.TopFolder());
        FolderHistory.RemoveFolder("a");
        FolderHistory.RemoveFolder("c");
        // With the history empty, TopFolder returns "" instead of indexing.
        Assert.Equal("", FolderHistory.TopFolder());
    }
}
