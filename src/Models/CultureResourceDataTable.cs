using System.Data;
using System.Linq;
using System.Windows.Controls;

namespace GarvoVio.Models;

/// <summary>
/// The table the grid edits: column 0 the keys, one column per culture.
/// </summary>
public class CultureResourceDataTable : DataTable
{
    /// <summary>The key column's name, and so its header in the grid.</summary>
    public static string RowHeaderName { get; } = "Key";

    public CultureResourceDataTable()
    {
        Columns.Add(RowHeaderName);
        // The grid shows no new-row placeholder: keys are added only through AddKey.
        DefaultView.AllowNew = false;
    }

    /// <summary>Rows added, changed or deleted since the last AcceptChanges.</summary>
    public bool IsModified => Rows.Cast<DataRow>().Any(row => row.RowState != DataRowState.Unchanged);

    public bool HasCultureData => Columns.Count > 1 && Rows.Count > 0;

    public DataRow AddKey(string key)
    {
        var row = NewRow();
        row[0] = key;
        Rows.Add(row);
        return row;
    }

    public void RemoveKey(DataRow row) => row.Delete();

    /// <summary>The row, not deleted, that holds the key, or null.</summary>
    public DataRow? SearchKey(string key) => Rows.Cast<DataRow>().FirstOrDefault(row => Holds(row, key));

    /// <summary>True when a row other than the one <paramref name="row"/> edits holds the key.</summary>
    public bool KeyCheck(string key, DataGridRow? row)
    {
        var editedRow = (row?.Item as DataRowView)?.Row;
        return Rows.Cast<DataRow>().Any(other => other != editedRow && Holds(other, key));
    }

    private static bool Holds(DataRow row, string key) => row.RowState != DataRowState.Deleted && row[0] as string == key;

    public new CultureResourceDataTable Copy() => (CultureResourceDataTable)base.Copy();
}
