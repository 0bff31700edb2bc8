/*
 * Declares the project data set that symbol code reads and updates: raw DataTables for each table,
 * typed collections over them, and operations for loading, saving and project history.
 * IsaGrafSymbol creates rows from TblSymbols and looks up I/O rows in TblIOSymbols. It resolves
 * names through Groups, Pous, Dimensions and GetRefDefName. SymbolTable reaches IsaParams to drop
 * the parameters linked to a deleted symbol, and TblReservedWords to reject reserved names.
 */
using System;
using System.Data;
using System.IO;

namespace RtuAdmin.App.IsaGrafCs
{
    /// <summary>
    /// The project's tables and collections that symbols read and update.
    /// </summary>
    public interface IIsaGrafDataSet
    {
        void AbortOpenProject();
        void AbortWait(System.Threading.Thread t);
        void AddToProjectHistory(string format, params object[] args);
        RtuAdmin.App.Framework.Synchronisation.IQueuedOperation AsynchronousOpen(IIsaGrafSystem isaSys, RtuAdmin.App.Framework.ICompletedListener<IIsaGrafDataSet> listener);
        void Backup(RtuAdmin.App.Framework.Synchronisation.CommandQueuePriority priority);
        void DoLoadedEvent();
        void EditInstanceOfConnectPara(string ipaddress);
        void FillFromDataSet(DataSet ds, IsaGrafSystem isaSys);
        /// <summary>
        /// Gives the CRC stored in CRCInitValueType for a definition type.
        /// </summary>
        int GetCrc(int refDefType);
        void GetProjectHistory(TextWriter writer);
        /// <summary>
        /// IsaGrafSymbol.RefDefName passes the symbol's type, variable instance and library here,
        /// with the library reading as 0 when the column is DBNull.
        /// </summary>
        string GetRefDefName(int refDefType, int refVarInstance, int refLibrary);
        /// <summary>
        /// The out parameter returns the variable instance that goes with the type found.
        /// </summary>
        int GetRefDefType(string name, out int refVarInstance, int refLibrary);
        RtuAdmin.App.Framework.Synchronisation.IQueuedOperation Load(RtuAdmin.App.Framework.ICompletedListener<IIsaGrafDataSet> listener, string name);
        void RemoveFromQueue();
        void Restore();
        void Save();
        void Selected();
        void SetISaGRAFProjectName(string name);
        void SynchronousOpen(IIsaGrafSystem isaSys, RtuAdmin.App.Framework.ICompletedListener<IIsaGrafDataSet> listener);
        void WaitWhileLoading();
        System.Threading.Thread WaitWhileLoading(System.Windows.Forms.Control ctrl, Delegate method);
        System.Threading.Thread WaitWhileLoading(System.Windows.Forms.Control ctrl, Delegate method, object[] parameters);
        event EventHandler LoadedEvent;

        IsaGrafSystem IsaSystem { get; set; }
        bool IsSaving { get; set; }
        RtuAdmin.App.Framework.LoadState LoadState { get; set; }

        /// <summary>
        /// Symbol rows come from TblSymbols.NewRow and stay out of the table until a caller adds
        /// them.
        /// </summary>
        DataTable TblDefinitionType { get; }
        DataTable TblFunctionBlocks { get; }
        DataTable TblFunctions { get; }
        DataTable TblFunctionsAndFbParams { get; }
        DataTable TblGroup { get; }
        /// <summary>
        /// Needs a primary key on the symbol key, because IsaGrafSymbol finds I/O rows with
        /// Rows.Find(RefSymbols), and Rows.Find throws on a table without one.
        /// </summary>
        DataTable TblIOSymbols { get; }
        DataTable TblInstOfDevice { get; }
        DataTable TblInstOfOemParams { get; }
        DataTable TblParam { get; }
        DataTable TblPoUs { get; }
        DataTable TblPrograms { get; }
        /// <summary>
        /// Searched with a Name='…' filter, and any matching row makes a proposed symbol name
        /// invalid.
        /// </summary>
        DataTable TblReservedWords { get; }
        DataTable TblSymbols { get; }

        /// <summary>
        /// A symbol's Group text is the group's single text line, or its name when that line is
        /// empty, and text is mapped back to a RefGroup here.
        /// </summary>
        GroupTable Groups { get; }
        IsaGrafDevices IsaDevices { get; }
        /// <summary>
        /// SymbolTable.Delete removes the parameters keyed by the deleted symbol's Hook, and skips
        /// this when the value is null.
        /// </summary>
        IsaGrafParams IsaParams { get; }
        IsaGrafLibraries Libraries { get; }
        IsaGrafPouCollection Pous { get; }
        string ProjectName { get; set; }
        string ProjectVersion { get; set; }
        /// <summary>
        /// Key of the resource that global symbols attach to.
        /// </summary>
        int RefResource { get; }
        int ResourceNumber { get; }
        /// <summary>
        /// Hands out row order numbers, and every IsaGrafSymbol.Init takes one whether or not its
        /// row is later added.
        /// </summary>
        SymbolTable Symbols { get; }
        bool TrigCycles { get; }

        bool Changed { get; }
        int CycleTiming { get; }

        DataSet DataSet { get; set;}
        int IoPoint_B { get; }
        int IoPoint_D { get; }
        int IoPoint_R { get; }
        /// <summary>
        /// Keyed by RefSymbols; SetDimensions sets HasDimension before passing the string on here.
        /// </summary>
        IsaGrafDimension Dimensions { get; }
        global::Zalnemex.Utilities.IDisplayer Displayer { get; set; }
        RtuAdmin.App.Framework.Security.IReentrantScope WhitelistScope { get; }
        System.Collections.Generic.Dictionary<int, int> RefInstanceChanges { get; set; }

        bool IsDirty();
    }
}
