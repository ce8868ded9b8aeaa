using System.Collections.Generic;

namespace GarvoVio.Models;

/// <summary>
/// One culture's entries: key and text, in the order they were read.
/// </summary>
public class CultureResource(string name)
{
    public string Name { get; } = name;

    public Dictionary<string, string> Entries { get; } = new();

    /// <summary>
    /// The text as SaveDataTable writes it, with every line break as "\n", and whether it spans
    /// lines, in which case the entry needs xml:space="preserve" to keep its breaks.
    /// </summary>
    public static (string, bool) ToMultiLineString(string value)
    {
        var text = value.Replace("\r\n", "\n").Replace('\r', '\n');
        return (text, text.Contains('\n'));
    }
}
