/*
 * Checks CultureResourceDataTable's bookkeeping. HasCultureData needs both a culture column and a
 * row, SearchKey matches case-sensitively and skips deleted rows, and IsModified follows
 * AcceptChanges. Copy keeps the columns, the row states and the view without a new-row
 * placeholder, and returns the derived type.
 */
using System.Data;
using System.Linq;
using GarvoVio.Models;

namespace GarvoVio.Tests;

public class CultureResourceDataTableTests
{
    [Fact]
    public void AddSearchAndRemoveKey_TrackTheRowsAndIsModified()
    {
        var table = new CultureResourceDataTable();
        Assert.False(table.DefaultView.AllowNew);
        table.AddKey("NoCulture");
        // There is a row, but only the key column, so there is no culture data.
        Assert.False(table.HasCultureData);
        var noRows = new CultureResourceDataTable();
        noRows.Columns.Add("en");
        Assert.False(noRows.HasCultureData);

        table.Columns.Add("en");
        var row = table.AddKey("Hello");
        Assert.True(table.HasCultureData);
        Assert.Same(row, table.SearchKey("Hello"));
        // Keys compare with ==, so a different letter case finds nothing.
        Assert.Null(table.SearchKey("hello"));
        Assert.True(table.IsModified);

        table.AcceptChanges();
        Assert.False(table.IsModified);
        row["en"] = "Hi";
        Assert.True(table.IsModified);

        table.AcceptChanges();
        // After AcceptChanges the row is Unchanged, so Delete leaves it in Rows as Deleted, and
        // that keeps IsModified true.
        table.RemoveKey(row);
        Assert.Null(table.SearchKey("Hello"));
        Assert.True(table.IsModified);
    }

    [Fact]
    public void Copy_KeepsColumnsRowsAndRowStates()
    {
        var table = new CultureResourceDataTable();
        table.Columns.Add("en");
        table.AddKey("Kept")["en"] = "kept";
        var deleted = table.AddKey("Deleted");
        table.AcceptChanges();
        table.RemoveKey(deleted);
        table.AddKey("Added")["en"] = "added";

        var copy = table.Copy();
        copy.Columns.Add("ja");

        Assert.Equal(["Key", "en", "ja"], copy.Columns.Cast<DataColumn>().Select(column => column.ColumnName));
        // Deleted was accepted before removal, so it stays as a Deleted row; Added came after
        // AcceptChanges, so it stays Added.
        Assert.Equal([DataRowState.Unchanged, DataRowState.Deleted, DataRowState.Added], copy.Rows.Cast<DataRow>().Select(row => row.RowState));
        Assert.Equal("kept", copy.SearchKey("Kept")!["en"]);
        Assert.Equal("added", copy.SearchKey("Added")!["en"]);
        Assert.Null(copy.SearchKey("Deleted"));
        Assert.True(copy.IsModified);
        Assert.False(copy.DefaultView.AllowNew);
    }
}
