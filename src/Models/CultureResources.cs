using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GarvoVio.Properties;
using Microsoft.VisualBasic.FileIO;

namespace GarvoVio.Models;

/// <summary>
/// The cultures read from a folder of culture files or from a CSV file.
/// </summary>
public class CultureResources
{
    private readonly List<CultureResource> cultures = new();

    /// <summary>
    /// Reads each file matching <paramref name="pattern"/>, in name order. Language.ja.xaml gives
    /// culture "ja"; its entries are the String elements' x:Key and text.
    /// </summary>
    public void LoadFolder(string folder, string pattern)
    {
        foreach (var file in Directory.GetFiles(folder, pattern).OrderBy(file => file, StringComparer.Ordinal))
        {
            var name = Path.GetFileNameWithoutExtension(file);
            var culture = new CultureResource(name[(name.LastIndexOf('.') + 1)..]);

            var doc = new XmlDocument();
            doc.Load(file);
            foreach (var element in doc.DocumentElement!.ChildNodes.OfType<XmlElement>().Where(element => element.LocalName == "String"))
            {
                culture.Entries[element.GetAttribute("Key", Settings.Default.xmlns_Key)] = element.InnerText;
            }
            cultures.Add(culture);
        }
    }

    /// <summary>
    /// Reads a UTF-8 CSV file: a header of the key column and one culture a column, then a key
    /// and its texts a row.
    /// </summary>
    public void LoadCSVFile(string file)
    {
        using var parser = new TextFieldParser(file, Encoding.UTF8) { TrimWhiteSpace = false };
        parser.SetDelimiters(",");

        var header = parser.ReadFields() ?? [];
        var csvCultures = header.Skip(1).Select(name => new CultureResource(name)).ToList();
        while (parser.ReadFields() is { } fields)
        {
            for (var c = 1; c < fields.Length && c <= csvCultures.Count; c++)
                csvCultures[c - 1].Entries[fields[0]] = fields[c];
        }
        cultures.AddRange(csvCultures);
    }

    /// <summary>
    /// The key column, a column per culture, a row per key in first-seen order, empty where a
    /// culture lacks the key; its changes accepted.
    /// </summary>
    public CultureResourceDataTable CreateDataTable()
    {
        var table = new CultureResourceDataTable();
        var rows = new Dictionary<string, DataRow>();

        foreach (var culture in cultures)
        {
            table.Columns.Add(culture.Name);
            foreach (var (key, text) in culture.Entries)
            {
                if (!rows.TryGetValue(key, out var row))
                    rows[key] = row = table.AddKey(key);
                row[culture.Name] = text;
            }
        }
        table.AcceptChanges();
        return table;
    }
}
