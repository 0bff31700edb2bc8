/*
 * Wraps one row of the POUs table as a program organization unit, with typed properties that read
 * and write its columns and return empty defaults once the row is marked deleted. Static helpers
 * read the POU type from the first line of a source file and look up integer columns in a
 * PrjLibrary.mdb found three folders above that file. Two factories pick the Program, Function
 * Block or Function class from a POU type. OpenForEdit ensures a valid language, calls
 * IsaGrafPropi.OpenProgram and starts an external editor on the STF file. Function and function
 * block subclasses extend Delete and ImportParams, each running its base level first.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using RtuAdmin.App.Framework.Exceptions;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities;
using static Zalnemex.Utilities.FileUtil;
using static System.Environment;

namespace RtuAdmin.App.IsaGrafCs
{
    public class IsaGrafPouBase
    {
        #region Constants
        /// <summary>
        /// Indexed by the POU type constants PROGRAM to OPERATOR. FindRefPOUType searches only the
        /// non-empty headers, and the trailing space keeps FUNCTION from matching a line that
        /// starts with FUNCTION_BLOCK.
        /// </summary>
        public static string[] POUHEADERS = { "", "PROGRAM ", "FUNCTION ", "FUNCTION_BLOCK ", "", "" };
        public static string[] POUNAMES = { "Unknown", "Program", "Function ", "Function Block", "Conversion", "Operator" };
        /// <summary>
        /// Indexed by the language constants; index 6 names no language, and OpenForEdit treats 6
        /// as invalid.
        /// </summary>
        public static string[] SHORTNAMES = { "", "SFC", "ST", "IL", "LD", "FBD", "", "FC" };
        public const int CONVERSION = 4;
        public const int FBDLANG = 5;
        public const int FCLANG = 7;
        public const int FUNCTION = 2;
        public const int FUNCTIONBLOCK = 3;
        public const int ILLANG = 3;
        public const int LDLANG = 4;
        public const int OPERATOR = 5;
        public const int PROGRAM = 1;
        public const int SFCLANG = 1;
        public const int STLANG = 2;
        public const int UNKNOWNLANG = 0;
        #endregion

        public IIsaGrafDataSet IsaDataSet;
        public DataRow POUsRow;

        private readonly IFileSecurityWhitelist _fileSecurityWhitelist;
        private readonly IRtuLoader _rtuLoader;

        /// <summary>
        /// POUsRow is created before any property setter runs, since every setter writes into it.
        /// The row is filled while still detached and is added to the POUs table only after all
        /// these values are set. RefLocalization starts at 4 and Order at 1. A null rtuLoader
        /// throws RtuAdminException.
        /// </summary>
        public IsaGrafPouBase(string name, int lang, int pouType, IIsaGrafDataSet dataset, IFileSecurityWhitelist fileSecurityWhitelist, IRtuLoader rtuLoader)
        {
            if (rtuLoader == null)
            {
                throw new RtuAdminException();
            }

            IsaDataSet = dataset;
            _fileSecurityWhitelist = fileSecurityWhitelist;
            _rtuLoader = rtuLoader;
            POUsRow = POUsTable.NewRow();
            RefResource = dataset.RefResource;
            Name = name;
            RefPOUType = pouType;
            SingleTextLine = "";
            Comment = "";
            RefLanguage = lang;
            RefLocalization = 4;
            Order = 1;
            POUsTable.Rows.Add(POUsRow);
        }

        /// <summary>
        /// Wraps an existing row as it is, without adding it to a table or checking the arguments.
        /// </summary>
        public IsaGrafPouBase(DataRow row, IsaGrafDataSet dataset, IFileSecurityWhitelist fileSecurityWhitelist, IRtuLoader rtuLoader)
        {
            IsaDataSet = dataset;
            POUsRow = row;
            _fileSecurityWhitelist = fileSecurityWhitelist;
            _rtuLoader = rtuLoader;
        }

        #region public
        /// <summary>
        /// Reading a column of a row marked Deleted throws in ADO.NET, so each getter in this class
        /// returns an empty default in that state; the setters write without that check.
        /// </summary>
        public string Comment
        {
            get
            {
                string comment = "";
                if (POUsRow.RowState != DataRowState.Deleted)
                {
                    comment = (string)POUsRow["Comment"];
                }
                return comment;
            }

            set => POUsRow["Comment"] = value;
        }

        public IsaGrafSystem IsaSystem => IsaDataSet.IsaSystem;

        public string Name
        {
            get
            {
                string name = "";
                if (POUsRow.RowState != DataRowState.Deleted)
                {
                    name = (string)POUsRow["Name"];
                }
                return name;
            }

            set => POUsRow["Name"] = value;
        }

        public int Order
        {
            get
            {
                int order = 0;
                if (POUsRow.RowState != DataRowState.Deleted)
                {
                    order = (int)POUsRow["Order"];
                }
                return order;
            }

            set => POUsRow["Order"] = value;
        }

        public DataTable POUsTable => IsaDataSet.TblPoUs;

        public DataTable ProgramsTable => IsaDataSet.TblPrograms;

        public int RefLanguage
        {
            get
            {
                int refLang = 0;
                if (POUsRow.RowState != DataRowState.Deleted)
                {
                    refLang = (int)POUsRow["RefLanguage"];
                }

                return refLang;
            }

            set => POUsRow["RefLanguage"] = value;
        }

        public int RefLocalization
        {
            get
            {
                int refLoc = 0;
                if (POUsRow.RowState != DataRowState.Deleted)
                {
                    refLoc = (int)POUsRow["RefLocalization"];
                }

                return refLoc;
            }

            set => POUsRow["RefLocalization"] = value;
        }

        public int RefPOUType
        {
            get
            {
                int refPOUType = 0;
                if (POUsRow.RowState != DataRowState.Deleted)
                {
                    refPOUType = (int)POUsRow["RefPOUType"];
                }

                return refPOUType;
            }

            set => POUsRow["RefPOUType"] = value;
        }

        /// <summary>
        /// Has no setter here; the subclasses use it to find their dependent rows in other tables.
        /// </summary>
        public int RefPOUs
        {
            get
            {
                int refDef = 0;
                if (POUsRow.RowState != DataRowState.Deleted)
                {
                    refDef = (int)POUsRow["RefPOUs"];
                }

                return refDef;
            }
        }

        public int RefResource
        {
            get
            {
                int refRes = 0;
                if (POUsRow.RowState != DataRowState.Deleted)
                {
                    refRes = (int)POUsRow["RefResource"];
                }

                return refRes;
            }

            set => POUsRow["RefResource"] = value;
        }

        public DataRowState RowState => POUsRow.RowState;

        #endregion public

        /// <summary>
        /// Set only to an empty string, by the new-row constructor.
        /// </summary>
        private string SingleTextLine
        {
            get
            {
                var singleTextLine = "";
                if (POUsRow.RowState != DataRowState.Deleted)
                {
                    singleTextLine = (string)POUsRow["SingleTextLine"];
                }

                return singleTextLine;
            }

            set => POUsRow["SingleTextLine"] = value;
        }
        #region public
        /// <summary>
        /// Only marks the POU row itself; subclasses collect their dependent rows before calling
        /// this, because once the row is Deleted the RefPOUs getter returns 0.
        /// </summary>
        public virtual void Delete()
        {
            POUsRow?.Delete();
        }

        #region Static
        /// <summary>
        /// Resolves the library database from the STF path and looks up the field for the POU named
        /// by the file; the result is 0 when no database is found.
        /// </summary>
        private static int FindInt(string stfPath, string field)
        {
            var dbPath = GetDatabasePath(stfPath);
            var whInt = 0;
            if (File.Exists(dbPath))
            {
                var name = FileUtil.GetNameFromPath(stfPath);
                whInt = FindInt(dbPath, field, name);
            }

            return whInt;
        }

        /// <summary>
        /// Returns the field of the first POUs row whose Name matches, cast to int, or 0 when the
        /// file or the row is missing. Single quotes in the name are doubled so a name like A'B
        /// stays inside the SQL literal, and a null name counts as empty. The field text is
        /// inserted into the query as given.
        /// </summary>
        public static int FindInt(string dbPath, string field, string pouName)
        {
            var whInt = 0;

            if (File.Exists(dbPath))
            {
                var sql = "SELECT " + field + " FROM POUs WHERE [Name] = '" + (pouName ?? "").Replace("'", "''") + "'";
                var rows = DbUtil.GetRows(sql, dbPath);

                if ((rows != null) && (rows.Count > 0))
                {
                    whInt = (int)rows[0][field];
                }
            }

            return whInt;
        }

        public static int FindLanguage(string stfPath)
        {
            return FindInt(stfPath, "RefLanguage");
        }

        /// <summary>
        /// Reads only the first line and tries headers from PROGRAM upward, keeping the first one
        /// it finds. For example, FUNCTION_BLOCK Motor yields 3 because FUNCTION followed by a
        /// space is not in that line. An empty file makes ReadLine return null and the Contains
        /// call throw; that exception is caught and leaves 0, as do any read error or a line with
        /// no header.
        /// </summary>
        public static int FindRefPOUType(string stfPath)
        {
            var typeInt = 0;
            if (File.Exists(stfPath))
            {
                // Quick and dirty. Read 1st row of logic program file and see if it contains a POU type
                try
                {
                    using (var srdr = File.OpenText(stfPath))
                    {
                        var firstLine = srdr.ReadLine();

                        for (var i = 1; (i < POUHEADERS.Length) && (typeInt == 0); i++)
                        {
                            if ((POUHEADERS[i].Length > 0) && firstLine.Contains(POUHEADERS[i]))
                            {
                                typeInt = i;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return typeInt;
        }

        /// <summary>
        /// Climbs three GetParent steps from an existing STF file and expects PrjLibrary.mdb in
        /// that folder. Returns null when the STF path is null, empty or missing, or when the
        /// database file is absent there.
        /// </summary>
        public static string GetDatabasePath(string stfPath)
        {
            string dbPath = null;
            if ((stfPath != null) && (stfPath.Length > 0) && File.Exists(stfPath))
            {
                var dir = GetParent(stfPath);
                dir = GetParent(dir);
                dir = GetParent(dir);

                if (dir != null)
                {
                    dbPath = dir + @"\PrjLibrary.mdb";
                    if (!File.Exists(dbPath))
                    {
                        dbPath = null;
                    }
                }
            }

            return dbPath;
        }

        /// <summary>
        /// SFC and FC each have their own executable, and ST, IL, LD and FBD share one. Any other
        /// language value gives null.
        /// </summary>
        private static string GetLogicEditor(int lang)
        {
            string editor = null;
            switch (lang)
            {
                case SFCLANG:
                    editor = "EDSF1.exe";
                    break;
                case STLANG: //ST
                    editor = "DGE.exe";
                    break;
                case ILLANG: //IL
                    editor = "DGE.exe";
                    break;
                case LDLANG: //LD
                    editor = "DGE.exe";
                    break;
                case FBDLANG: //FBD
                    editor = "DGE.exe";
                    break;
                case FCLANG: //FC
                    editor = "EDFC.exe";
                    break;
            }

            return editor;
        }

        /// <summary>
        /// The POU number of pouName inside the library database, or 0 when it is not found. The
        /// subclass imports select library rows carrying this number.
        /// </summary>
        protected static int GetRefPou(string dbPath, string pouName)
        {
            var refPou = FindInt(dbPath, "RefPOUs", pouName);
            return refPou;
        }

        /// <summary>
        /// Creates a new POU row through the matching subclass constructor. CONVERSION, OPERATOR
        /// and any other type return null and add no row.
        /// </summary>
        public static IsaGrafPouBase NewIsaGrafLogic(string name, int lang, int pouType, IsaGrafDataSet dataset, IFileSecurityWhitelist fileSecurityWhitelist, IRtuLoader rtuLoader)
        {
            IsaGrafPouBase logic = null;

            switch (pouType)
            {
                case PROGRAM: // program
                    logic = new IsaGrafProgram(name, lang, dataset, fileSecurityWhitelist, rtuLoader);
                    break;

                case FUNCTIONBLOCK: // func block
                    logic = new IsaGrafFunctionBlock(name, lang, dataset, fileSecurityWhitelist, rtuLoader);
                    break;

                case FUNCTION: // function
                    logic = new IsaGrafFunction(name, lang, dataset, fileSecurityWhitelist, rtuLoader);
                    break;
            }

            return logic;
        }

        /// <summary>
        /// Same dispatch for an existing row; only pouType decides the class, not the row's own
        /// RefPOUType.
        /// </summary>
        public static IsaGrafPouBase NewIsaGrafLogic(DataRow row, int pouType, IsaGrafDataSet dataset, IFileSecurityWhitelist fileSecurityWhitelist, IRtuLoader rtuLoader)
        {
            IsaGrafPouBase logic = null;

            switch (pouType)
            {
                case PROGRAM: // program
                    logic = new IsaGrafProgram(row, dataset, fileSecurityWhitelist, rtuLoader);
                    break;

                case FUNCTIONBLOCK: // func block
                    logic = new IsaGrafFunctionBlock(row, dataset, fileSecurityWhitelist, rtuLoader);
                    break;

                case FUNCTION: // function
                    logic = new IsaGrafFunction(row, dataset, fileSecurityWhitelist, rtuLoader);
                    break;
            }

            return logic;
        }
        #endregion Static

        /// <summary>
        /// Valid languages are 1 to 5 and 7. Any other value first opens the language form, and if
        /// the choice is still invalid the method returns without opening anything. OpenProgram
        /// runs before the editor starts. The editor is taken from the VMPRODUCTPATH folder and
        /// receives the quoted path of Name.STF in the folder GetFolder returns for IsaFolder.RES;
        /// the quotes keep paths with spaces as one argument. Exceptions are shown in a message
        /// box, and every path returns null.
        /// </summary>
        public object OpenForEdit()
        {
            if ((RefLanguage <= 0) || (RefLanguage > FCLANG) || (RefLanguage == 6))
            {
                ChangeLanguage();
            }

            if ((RefLanguage <= 0) || (RefLanguage > FCLANG) || (RefLanguage == 6))
            {
                return null;
            }

            var progPath = "";
            try
            {
                IsaGrafPropi.OpenProgram(IsaSystem, Name, _fileSecurityWhitelist, _rtuLoader);

                var editor = GetLogicEditor(RefLanguage);
                var productPath = GetEnvironmentVariable("VMPRODUCTPATH");

                progPath = "\"" + productPath + @"\" + editor + "\"";
                if (progPath.Length > 0)
                {
                    var stfPath = $"\"{IsaSystem.GetFolder(IsaFolder.RES)}\\{Name}.STF\"";
                    Cursor.Current = Cursors.Default;
                    Process.Start(progPath, stfPath);
                }
                else
                {
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(@"No Logic Editor is associated with this program");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            Cursor.Current = Cursors.Default;
            return null;
        }

        /// <summary>
        /// Stores whatever language the form returns; OpenForEdit checks the value again
        /// afterwards.
        /// </summary>
        private void ChangeLanguage()
        {
            var langForm = new IsaGrafLanguageForm();
            RefLanguage = langForm.Ask(Name, RefLanguage);
        }

        /// <summary>
        /// Returns true so the subclass overrides, which call this first, go on to their own
        /// imports; at this level nothing is copied.
        /// </summary>
        public virtual bool ImportParams(string dbPath)
        {
            var ok = true;
            // Does nothing at base level. Applies to functions and fn blocks
            return ok;
        }
        #endregion public

    }

    public class IsaGrafFunctionBase : IsaGrafPouBase
    {
        #region public
        /// <summary>
        /// Protected, so this type is created only through the function and function block
        /// subclasses.
        /// </summary>
        protected IsaGrafFunctionBase(string name, int lang, int pouType, IsaGrafDataSet dataset, IFileSecurityWhitelist fileSecurityWhitelist, IRtuLoader rtuLoader) :
            base(name, lang, pouType, dataset, fileSecurityWhitelist, rtuLoader)
        {
        }

        protected IsaGrafFunctionBase(DataRow row, IsaGrafDataSet dataset, IFileSecurityWhitelist fileSecurityWhitelist, IRtuLoader rtuLoader) :
            base(row, dataset, fileSecurityWhitelist, rtuLoader)
        {
        }

        /// <summary>
        /// Parameter rows are collected while the POU row still has its values. After base.Delete
        /// marks it deleted, RefPOUs reads 0 and the query would look for RefPOUs=0 instead.
        /// </summary>
        public override void Delete()
        {
            // Delete associated parameter rows
            var rows = FindFunctionAndFbParamRows();

            base.Delete();

            foreach (var row in rows)
            {
                row.Delete();
            }
        }
        #region Static
        private DataRow[] FindFunctionAndFbParamRows()
        {
            // CurrentRows excludes parameter rows that are already marked deleted.
            var rowList = IsaDataSet.TblFunctionsAndFbParams.Select("RefPOUs=" + RefPOUs, "", DataViewRowState.CurrentRows);
            return rowList;
        }
        #endregion Static

        /// <summary>
        /// Accepts only an existing file whose name ends in PrjLibrary.mdb and returns false
        /// otherwise. Copies the library's parameter rows for the POU with this name, replacing
        /// RefPOUs with this POU's number. Order values continue after the table's current maximum:
        /// with a maximum of 12 and three rows, they get 13, 14 and 15. Returns true even when no
        /// rows match, and exceptions are not caught here.
        /// </summary>
        public override bool ImportParams(string dbPath)
        {
            var ok = false;
            if (File.Exists(dbPath) && dbPath.EndsWith("PrjLibrary.mdb"))
            {
                var refPou = GetRefPou(dbPath, Name);
                var sql = "SELECT * FROM [Functions and FB Parameters] WHERE [RefPOUs] = " + refPou;
                var order = DbTable.MaxOrder(IsaDataSet.TblFunctionsAndFbParams) + 1;

                var rows = DbUtil.GetRows(sql, dbPath);
                if ((rows != null) && (rows.Count > 0))
                {
                    foreach (DataRow dbRow in rows)
                    {
                        var newRow = IsaDataSet.TblFunctionsAndFbParams.NewRow();
                        newRow["RefPOUs"] = RefPOUs;
                        newRow["Name"] = dbRow["Name"];
                        newRow["Order"] = order;
                        order++;
                        newRow["RefDefType"] = dbRow["RefDefType"];
                        newRow["RefParDirection"] = dbRow["RefParDirection"];
                        newRow["ShortName"] = dbRow["ShortName"];
                        newRow["Extend"] = dbRow["Extend"];
                        newRow["NbMaxExtend"] = dbRow["NbMaxExtend"];
                        newRow["SingleTextLine"] = dbRow["SingleTextLine"];
                        newRow["StringSize"] = dbRow["StringSize"];
                        newRow["RefParamInstance"] = dbRow["RefParamInstance"];
                        newRow["InitValue"] = dbRow["InitValue"];
                        newRow["RefLibrary"] = dbRow["RefLibrary"];
                        IsaDataSet.TblFunctionsAndFbParams.Rows.Add(newRow);
                    }
                }

                ok = true;
            }

            return ok;
        }
        #endregion public
    }

    public class IsaGrafFunction : IsaGrafFunctionBase
    {
        #region public
        public IsaGrafFunction(string name, int lang, IsaGrafDataSet dataset, IFileSecurityWhitelist fileSecurityWhitelist, IRtuLoader rtuLoader) :
            base(name, lang, FUNCTION, dataset, fileSecurityWhitelist, rtuLoader)
        {
        }

        public IsaGrafFunction(DataRow row, IsaGrafDataSet dataset, IFileSecurityWhitelist fileSecurityWhitelist, IRtuLoader rtuLoader) :
            base(row, dataset, fileSecurityWhitelist, rtuLoader)
        {
        }

        /// <summary>
        /// Collects the Functions rows first, then base.Delete removes the parameter rows and the
        /// POU row, and only then are these rows deleted.
        /// </summary>
        public override void Delete()
        {
            // Also delete Functions rows
            var rows = FindFunctionRows();

            base.Delete();

            foreach (var row in rows)
            {
                row.Delete();
            }
        }
        #region Static
        /// <summary>
        /// Runs the parameter import first and returns false at once if it failed. Then copies the
        /// library's Functions rows for this POU, pointing them at this POU's RefPOUs. An exception
        /// returns false, but rows added before it stay in the tables.
        /// </summary>
        public override bool ImportParams(string dbPath)
        {
            var ok = base.ImportParams(dbPath);
            if (ok)
            {
                try
                {
                    ok = false;
                    var refPou = GetRefPou(dbPath, Name);
                    var sql = "SELECT * FROM [Functions] WHERE [RefPOUs] = " + refPou;
                    DbTable.MaxOrder(IsaDataSet.TblFunctions);

                    var rows = DbUtil.GetRows(sql, dbPath);
                    if ((rows != null) && (rows.Count > 0))
                    {
                        foreach (DataRow dbRow in rows)
                        {
                            var newRow = IsaDataSet.TblFunctions.NewRow();
                            newRow["RefPOUs"] = RefPOUs;
                            newRow["RefDefType"] = dbRow["RefDefType"];
                            newRow["IdentifierNb"] = dbRow["IdentifierNb"];
                            newRow["Help"] = dbRow["Help"];
                            newRow["Keyword"] = dbRow["Keyword"];
                            newRow["ConvDirection"] = dbRow["ConvDirection"];
                            IsaDataSet.TblFunctions.Rows.Add(newRow);
                        }
                    }

                    ok = true;
                }
                catch (Exception)
                {
                }
            }

            return ok;
        }

        /// <summary>
        /// Uses RefPOUs, so Delete must call this before the POU row is marked deleted.
        /// </summary>
        private DataRow[] FindFunctionRows()
        {
            var tbl = IsaDataSet.TblFunctions;
            var rowList = tbl.Select("RefPOUs=" + RefPOUs, "", DataViewRowState.CurrentRows);
            return rowList;
        }
        #endregion Static
        #endregion public
    }

    public class IsaGrafFunctionBlock : IsaGrafFunctionBase
    {
        #region public
        public IsaGrafFunctionBlock(string name, int lang, IsaGrafDataSet dataset, IFileSecurityWhitelist fileSecurityWhitelist, IRtuLoader rtuLoader) :
            base(name, lang, FUNCTIONBLOCK, dataset, fileSecurityWhitelist, rtuLoader)
        {
        }

        public IsaGrafFunctionBlock(DataRow row, IsaGrafDataSet dataset, IFileSecurityWhitelist fileSecurityWhitelist, IRtuLoader rtuLoader) :
            base(row, dataset, fileSecurityWhitelist, rtuLoader)
        {
        }

        /// <summary>
        /// Same order as in IsaGrafFunction: collect the block rows, delete through the base chain,
        /// then delete the collected rows.
        /// </summary>
        public override void Delete()
        {
            // Also delete block rows
            var rows = FindFunctionBlockRows();

            base.Delete();

            foreach (var row in rows)
            {
                row.Delete();
            }
        }
        #region Static
        /// <summary>
        /// Works like the function import but copies Function Blocks rows, numbering Order after
        /// the table's current maximum as the parameter import does. RefFather, CRC and StrCRC are
        /// taken from the library row unchanged. An exception returns false, leaving any rows
        /// already added.
        /// </summary>
        public override bool ImportParams(string dbPath)
        {
            var ok = base.ImportParams(dbPath);
            if (ok)
            {
                try
                {
                    ok = false;

                    var refPou = GetRefPou(dbPath, Name);
                    var sql = "SELECT * FROM [Function Blocks] WHERE [RefPOUs] = " + refPou;
                    var order = DbTable.MaxOrder(IsaDataSet.TblFunctionBlocks) + 1;

                    var rows = DbUtil.GetRows(sql, dbPath);
                    if ((rows != null) && (rows.Count > 0))
                    {
                        foreach (DataRow dbRow in rows)
                        {
                            var newRow = IsaDataSet.TblFunctionBlocks.NewRow();
                            newRow["RefPOUs"] = RefPOUs;
                            newRow["IdentifierNb"] = dbRow["IdentifierNb"];
                            newRow["Help"] = dbRow["Help"];
                            newRow["Keyword"] = dbRow["Keyword"];
                            newRow["InitInstance"] = dbRow["InitInstance"];
                            newRow["CRC"] = dbRow["CRC"];
                            newRow["StrCRC"] = dbRow["StrCRC"];
                            newRow["Order"] = order;
                            order++;
                            newRow["RefFather"] = dbRow["RefFather"];
                            newRow["SFCFactor"] = dbRow["SFCFactor"];
                            newRow["SymbMonExtraBytes"] = dbRow["SymbMonExtraBytes"];
                            IsaDataSet.TblFunctionBlocks.Rows.Add(newRow);
                        }
                    }

                    ok = true;
                }
                catch (Exception)
                {
                }
            }

            return ok;
        }

        /// <summary>
        /// CurrentRows excludes block rows already marked deleted, so a repeated Delete does not
        /// mark them again.
        /// </summary>
        private DataRow[] FindFunctionBlockRows()
        {
            var tbl = IsaDataSet.TblFunctionBlocks;
            var rowList = tbl.Select("RefPOUs=" + RefPOUs, "", DataViewRowState.CurrentRows);
            return rowList;
        }
        #endregion Static
        #endregion public
    }
}
