/*
 * Read view of one symbol row, which IsaGrafSymbol implements; only Hook is writable, and each row
 * exposes its owning data set.
 */
namespace RtuAdmin.App.IsaGrafCs
{
    public interface IIsaGrafSymbolRow
    {
        int RefDefType { get; }
        int Hook {get; set;}
        int RefLibrary { get; }
        bool IsIoSymbol { get; }
        DataDirection RefDirection { get; }
        string Name { get; }
        IIsaGrafDataSet IsaDataSet { get; }  // sortof cyclic dependency ....
    }
}
