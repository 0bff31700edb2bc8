/*
 * Contract exposing an int Mode, an array of DataRows with a separate row count, and column header
 * strings.
 */
using System.Data;
using System.Windows.Forms;

namespace RtuAdmin.App.Isagraf
{
    public interface IMultiItemControl
    {
        int Mode { get; }
        DataRow[] GetMultiRows();
        int GetNumRows();
        string[] GetVariableHeaders();
    }
}
