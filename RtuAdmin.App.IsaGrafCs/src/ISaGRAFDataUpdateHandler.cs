/*
 * After an adapter inserts a row, replaces that row's temporary key with the key the database gave
 * it, read as the column's MAX over the same open connection. It then moves child rows in the
 * shared in-memory tables from the temporary key to the new one. The tables and the RefInstance
 * change map come from the constructor and are written to, not copied. Child rows are changed only
 * in memory, so a parent table must be saved before the tables that point to it for the new keys
 * to reach the database.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace RtuAdmin.App.IsaGrafCs
{
  public class ISaGRAFDataUpdateHandler
  {
    private readonly DataTable _tblSymbols;
    private readonly DataTable _tblDimension;
    private readonly DataTable _tblPrograms;
    private readonly DataTable _tblFunctionBlocks;
    private readonly DataTable _tblFunctions;
    private readonly DataTable _tblFunctionsAndFbParams;
    private readonly DataTable _tblIOSymbols;
    private readonly DataTable _tblInstOfOemParams;
    private readonly Dictionary<int, int> _refInstanceChanges;

    /// <summary>
    /// A value below zero means MAX has not been read yet. The first added symbol reads it and each
    /// later one adds 1, for the life of this handler. Example: MAX returns 120, so the first new
    /// symbol gets 120 and the next gets 121.
    /// </summary>
    private int maxRefSymbols = -9999;

    public ISaGRAFDataUpdateHandler(
      DataTable tblSymbols, DataTable tblDimension, DataTable tblPrograms, DataTable tblFunctionBlocks,
      DataTable tblFunctions, DataTable tblFunctionsAndFbParams, DataTable tblIOSymbols,
      DataTable tblInstOfOemParams, Dictionary<int, int> refInstanceChanges)
    {
      _tblSymbols = tblSymbols;
      _tblDimension = tblDimension;
      _tblPrograms = tblPrograms;
      _tblFunctionBlocks = tblFunctionBlocks;
      _tblFunctions = tblFunctions;
      _tblFunctionsAndFbParams = tblFunctionsAndFbParams;
      _tblIOSymbols = tblIOSymbols;
      _tblInstOfOemParams = tblInstOfOemParams;
      _refInstanceChanges = refInstanceChanges;
    }

    public void SymbolsDataAdapter_OnRowUpdate(object sender, OleDbRowUpdatedEventArgs e)
    {
      if (e.Row.RowState == DataRowState.Added)
      {
        // This relies on each added row already being in the table when the handler runs, so that
        // MAX returns the key of that row; the next keys are then assumed to go up by 1. The
        // symbol's I/O and dimension rows are moved from its temporary key onto that key.
        var refSymbols = (int)e.Row["RefSymbols"];
        if (maxRefSymbols < 0)
        {
          using (var maxRefSymbolscmd = new OleDbCommand("SELECT Max (RefSymbols) FROM [SYMBOLS]", e.Command.Connection))
          {
            maxRefSymbols = (int)maxRefSymbolscmd.ExecuteScalar();
          }
        }
        else
          ++maxRefSymbols;

        e.Row["RefSymbols"] = maxRefSymbols;

        foreach (var tbl in new[] { _tblIOSymbols, _tblDimension })
          foreach (var row in tbl.Select("RefSymbols = " + refSymbols, "", DataViewRowState.CurrentRows))
            row["RefSymbols"] = maxRefSymbols;
      }
    }

    public void GroupDataAdapter_OnRowUpdate(object sender, OleDbRowUpdatedEventArgs e)
    {
      if (e.Row.RowState == DataRowState.Added)
      {
        var refGroup = (int)e.Row["RefGroup"];
        // Unlike symbols, MAX is read again for every added group, so each row takes whatever key
        // is largest right after its own insert.
        using (var refGroupcmd = new OleDbCommand("SELECT Max (RefGroup) FROM [Group]", e.Command.Connection))
        {
          var newRefGroup = (int)refGroupcmd.ExecuteScalar();
          e.Row["RefGroup"] = newRefGroup;

          // Symbols pointing at the old group key are moved to the new one, so Group must be
          // updated before Symbols.
          var rows = _tblSymbols.Select("RefGroup = " + refGroup, "", DataViewRowState.CurrentRows);
          foreach (var row in rows)
            row["RefGroup"] = newRefGroup;
        }
      }
    }

    public void ResourcesDataAdapter_OnRowUpdate(object sender, OleDbRowUpdatedEventArgs e)
    {
      var sql = e.Command.CommandText;
    }

    public void POUsAdapter_OnRowUpdate(object sender, OleDbRowUpdatedEventArgs e)
    {
      if (e.Row.RowState == DataRowState.Added)
      {

        var refPou = (int)e.Row["RefPOUs"];
        int newRefPou;
        using (var refPoucmd = new OleDbCommand("SELECT Max (RefPOUs) FROM [POUs]", e.Command.Connection))
        {
          newRefPou = (int)refPoucmd.ExecuteScalar();
        }
        e.Row["RefPOUs"] = newRefPou;

        // Programs, function blocks, functions and their parameters are all matched on RefPOUs and
        // moved to the new key.
        foreach (var tbl in new[] { _tblPrograms, _tblFunctionBlocks, _tblFunctions, _tblFunctionsAndFbParams })
        {
          var rows = tbl.Select("RefPOUs = " + refPou, "", DataViewRowState.CurrentRows);
          foreach (var row in rows)
            if (row.RowState != DataRowState.Deleted)
              row["RefPOUs"] = newRefPou;
        }
      }
    }

    public void InstOfDeviceDataAdapter_OnRowUpdate(object sender, OleDbRowUpdatedEventArgs e)
    {
      if (e.Row.RowState == DataRowState.Added)
      {
        var refInstance = (int)e.Row["RefInstance"];
        int newRefInstance;
        using (var refInstancecmd = new OleDbCommand("SELECT Max (RefInstance) FROM [Instance Of Device]", e.Command.Connection))
        {
          newRefInstance = (int)refInstancecmd.ExecuteScalar();
        }
        // Records the old-to-new key pair in the caller's map; Add throws if the same temporary
        // key arrives twice during the map's lifetime.
        _refInstanceChanges.Add(refInstance, newRefInstance);
        e.Row["RefInstance"] = newRefInstance;

        foreach (var tbl in new[] { _tblIOSymbols, _tblInstOfOemParams })
        {
          var rows = tbl.Select("RefInstance = " + refInstance, "", DataViewRowState.CurrentRows);
          foreach (var row in rows)
            if (row.RowState != DataRowState.Deleted)
              row["RefInstance"] = newRefInstance;
        }
      }
    }

    public void IoDeviceDataAdapter_OnRowUpdate(object sender, OleDbRowUpdatedEventArgs e)
    {
      if (e.Row.RowState == DataRowState.Added)
      {
        // Only the device row itself is rekeyed; no child tables are rewritten here.
        using (var refDevicecmd = new OleDbCommand("SELECT Max (RefDevice) FROM [I/O device]", e.Command.Connection))
        {
          var newRefDevice = (int)refDevicecmd.ExecuteScalar();
          e.Row["RefDevice"] = newRefDevice;
        }
      }
    }
  }
}
