/*
 * Reads culture files and CSV text written to temporary folders, then checks the table
 * CreateDataTable builds. The checks cover column order, the first-seen order of rows, DBNull for
 * missing entries, kept line breaks and whitespace, CSV quoting, and that a malformed XML file
 * throws. ToMultiLineString's line-break handling is checked separately.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using GarvoVio.Models;

namespace GarvoVio.Tests;

public class CultureResourcesTests
{
    /// <summary>
    /// Uses the same namespaces as the Settings defaults, so LoadFolder finds each x:Key under
    /// xmlns_Key.
    /// </summary>
    private static string Dictionary(params string[] entries) =>
        "<ResourceDictionary xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:sys=\"clr-namespace:System;assembly=mscorlib\">\n  "
        + string.Join("\n  ", entries) + "\n</ResourceDictionary>";

    private static string[] ColumnNames(DataTable table) => table.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray();

    [Fact]
    public void LoadFolder_PutsEachCultureFileInItsColumnAndEachKeyInARow()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(folder, "Language.en.xaml"), Dictionary(
            "<sys:String x:Key=\"Hello\">Hello</sys:String>",
            "<sys:String x:Key=\"Lines\" xml:space=\"preserve\">one\n  two</sys:String>",
            "<sys:String x:Key=\"OnlyEn\">English only</sys:String>"));
        File.WriteAllText(Path.Combine(folder, "Language.ja.xaml"), Dictionary(
            "<sys:String x:Key=\"Lines\" xml:space=\"preserve\">一\n二</sys:String>",
            "<sys:String x:Key=\"Hello\">こんにちは</sys:String>"));
        // Left behind when Delete Culture renames a culture's file; the pattern must skip it.
        File.WriteAllText(Path.Combine(folder, "Language.fr.xaml0"), Dictionary("<sys:String x:Key=\"Hello\">Bonjour</sys:String>"));

        var resources = new CultureResources();
        resources.LoadFolder(folder, "Language.*.xaml");
        var table = resources.CreateDataTable();

        Assert.Equal(["Key", "en", "ja"], ColumnNames(table));
        Assert.Equal(3, table.Rows.Count);
        // en is read before ja and keeps its file order, so Hello is row 0 even though ja lists
        // Lines first.
        Assert.Equal(["Hello", "Hello", "こんにちは"], table.Rows[0].ItemArray);
        // InnerText keeps the newline and the leading spaces inside the element.
        Assert.Equal(["Lines", "one\n  two", "一\n二"], table.Rows[1].ItemArray);
        // ja has no OnlyEn, so that cell is never set and stays DBNull rather than an empty
        // string.
        Assert.Equal(["OnlyEn", "English only", DBNull.Value], table.Rows[2].ItemArray);
        // CreateDataTable accepts its own additions, so a freshly loaded table counts as
        // unmodified.
        Assert.False(table.IsModified);
    }

    [Fact]
    public void LoadFolder_ThrowsOnUnreadableXml()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // The unclosed element makes XmlDocument.Load fail, and LoadFolder lets the exception out.
        File.WriteAllText(Path.Combine(folder, "Language.en.xaml"), "<ResourceDictionary><sys:String x:Key=\"Hello\">");

        Assert.ThrowsAny<XmlException>(() => new CultureResources().LoadFolder(folder, "Language.*.xaml"));
    }

    [Fact]
    public void LoadCSVFile_ReadsTheHeaderCulturesAndQuotedValues()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "import.csv");
        // The quoted field holds a comma, a doubled quote and a newline, and parses to a, "b" then
        // c on the next line. With TrimWhiteSpace false, the spaces around " x " are kept.
        File.WriteAllText(file, "Key,en,ja\nHello,Hello,こんにちは\nQuote,\"a, \"\"b\"\"\nc\", x \n");

        var resources = new CultureResources();
        resources.LoadCSVFile(file);
        var table = resources.CreateDataTable();

        Assert.Equal(["Key", "en", "ja"], ColumnNames(table));
        Assert.Equal(["Hello", "Hello", "こんにちは"], table.Rows[0].ItemArray);
        Assert.Equal(["Quote", "a, \"b\"\nc", " x "], table.Rows[1].ItemArray);
    }

    [Fact]
    public void ToMultiLineString_UsesOneKindOfLineBreakAndTellsWhetherTheTextSpansLines()
    {
        Assert.Equal(("one line", false), CultureResource.ToMultiLineString("one line"));
        // Both \r\n and a lone \r become \n, and the flag turns true.
        Assert.Equal(("one\ntwo\nthree", true), CultureResource.ToMultiLineString("one\r\ntwo\rthree"));
    }
}
