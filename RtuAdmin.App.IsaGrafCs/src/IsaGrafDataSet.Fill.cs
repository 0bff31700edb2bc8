using System;
using System.Data;
using System.Data.OleDb;
using RtuAdmin.App.Framework;

namespace RtuAdmin.App.IsaGrafCs
{
    /// <summary>
    /// The loading half of the data set: fills the tables from the ISaGRAF Access database and
    /// builds the table wrappers over them.
    /// </summary>
    public partial class IsaGrafDataSet
    {
        /// <summary>
        /// Opens the project database of the given ISaGRAF system and fills the data set from it.
        /// </summary>
        private void Open(IsaGrafSystem isaSys)
        {
            _logger.Debug("Open ISaGRAF dataset '{0}'.", isaSys.DBConnectionPath);
            IsaSystem = isaSys;
            FillFromFile();
        }

        /// <summary>
        /// Fills every table from the database file of the current ISaGRAF system. A failure ends
        /// in the fillError state through DoFillException.
        /// </summary>
        private void FillFromFile()
        {
            _logger.Debug("Loading from file '{0}'.", _isaSys.DBConnectionPath);
            OleDbConnection conn = null;

            try
            {
                LoadState = LoadState.beganLoading;

                IsaGrafParams.Create(_isaSys);

                conn = GetConnection();
                conn.Open();
                EnsureProjectHistoryTableExists(conn);
                using (ISaGRAFAdapters adapters = new ISaGRAFAdapters(conn, _logger))
                {
                    PreFill();

                    adapters.Symbols.Fill(DataSet, "[Symbols]");
                    adapters.Dimension.Fill(DataSet, "[Dimension]");
                    FillIOSymbolsTable(adapters);
                    adapters.Project.Fill(DataSet, "[Project]");
                    adapters.ProjectHistory.Fill(DataSet, "[ProjectHistory]");
                    adapters.Resources.Fill(DataSet, "[Resources]");
                    adapters.CodeForResource.Fill(DataSet, "[Code for resource]");
                    adapters.ResourceLinks.Fill(DataSet, "[Resource Links]");
                    adapters.InstOfResPara.Fill(DataSet, "[Instance of ResPara]");
                    adapters.InstOfResNetPara.Fill(DataSet, "[Instance of ResNetPara]");
                    adapters.ResourceProperties.Fill(DataSet, "[Resource properties]");
                    FillParamsTable(adapters);
                    adapters.Configurations.Fill(DataSet, "[Configurations]");
                    adapters.Group.Fill(DataSet, "[Group]");
                    adapters.IoDevice.Fill(DataSet, "[I/O device]");
                    adapters.InstOfDevice.Fill(DataSet, "[Instance of device]");
                    adapters.InstOfOemParams.Fill(DataSet, "[Instance of Oem parameters]");
                    adapters.PoUs.Fill(DataSet, "[POUs]");
                    adapters.Programs.Fill(DataSet, "[Programs]");
                    adapters.FunctionBlocks.Fill(DataSet, "[Function blocks]");
                    adapters.Functions.Fill(DataSet, "[Functions]");
                    adapters.FunctionsAndFbParams.Fill(DataSet, "[Functions and FB Parameters]");
                    adapters.InstOfConnectPara.Fill(DataSet, "[Instance of ConnectPara]");
                    SimpleFill(SELECTCONNECTIONS, "[Connections]", conn);
                    // All columns: the item forms offer the types the workbench marks [Editable]
                    // (those a user variable may take), which SELECTDEFINITIONTYPE leaves out.
                    SimpleFill("SELECT * FROM [Definition type]", "[Definition type]", conn);
                    SimpleFill(SELECTDIRECTION, "[Direction]", conn);
                    SimpleFill(SELECTLIBRARIES, "[Libraries]", conn);
                    SimpleFill(SELECTRESERVEDWORDS, "[Reserved Words]", conn);
                    SimpleFill(SELECTSCOPES, "[Scopes]", conn);
                    SimpleFill(ISaGRAFAdapters.SELECTATTRIBUTES, "[Attributes]", conn);

                    PostFill(conn, adapters);
                }
                conn.Close();
                //Clears the pool and removes all connections in the connection pool not currently in use. 
                OleDbConnection.ReleaseObjectPool();
                System.GC.Collect();

                LoadState = LoadState.fullyLoaded;
                IsaDevices = new IsaGrafDevices(this);
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception while filling ISaGRAF data set from file.", e);
                DoFillException(e.Message, conn);
                return;
            }

            DoLoadedEvent();
        }

        /// <summary>
        /// Starts an empty data set for the tables about to be filled.
        /// </summary>
        private void PreFill()
        {
            DataSet = new DataSet();
        }

        /// <summary>
        /// Picks up the filled tables, gives the new-row keys temporary negative numbers (the
        /// update handlers replace them with the database's on save) and builds the wrappers.
        /// </summary>
        private void PostFill(OleDbConnection conn, ISaGRAFAdapters adapters)
        {
            TblSymbols = DataSet.Tables["[Symbols]"];
            TblDimension = DataSet.Tables["[Dimension]"];
            TblIOSymbols = DataSet.Tables["[I/O Symbols]"];
            _tblProject = DataSet.Tables["[Project]"];
            _tblProjectHistory = DataSet.Tables["[ProjectHistory]"];
            _tblResources = DataSet.Tables["[Resources]"];
            _tblCodeForResource = DataSet.Tables["[Code for resource]"];
            _tblResourceLinks = DataSet.Tables["[Resource Links]"];
            _tblInstofResPara = DataSet.Tables["[Instance of ResPara]"];
            _tblInstofResNetPara = DataSet.Tables["[Instance of ResNetPara]"];
            _tblResourceProperties = DataSet.Tables["[Resource properties]"];
            TblParam = DataSet.Tables["[Param]"];
            _tblConfigurations = DataSet.Tables["[Configurations]"];
            TblGroup = DataSet.Tables["[Group]"];
            TblIODevice = DataSet.Tables["[I/O device]"];
            TblInstOfDevice = DataSet.Tables["[Instance of device]"];
            TblInstOfOemParams = DataSet.Tables["[Instance of Oem parameters]"];
            TblPoUs = DataSet.Tables["[POUs]"];
            TblPrograms = DataSet.Tables["[Programs]"];
            TblFunctionBlocks = DataSet.Tables["[Function blocks]"];
            TblFunctions = DataSet.Tables["[Functions]"];
            TblFunctionsAndFbParams = DataSet.Tables["[Functions and FB Parameters]"];
            _tblInstOfConnectPara = DataSet.Tables["[Instance of ConnectPara]"];
            _tblConnections = DataSet.Tables["[Connections]"];
            TblDefinitionType = DataSet.Tables["[Definition type]"];
            TblLibraries = DataSet.Tables["[Libraries]"];
            TblReservedWords = DataSet.Tables["[Reserved Words]"];

            // New symbols count down from -1 until saved: then they take the key the database
            // hands out, and their I/O and dimension rows follow (ISaGRAFDataUpdateHandler).
            TblSymbols.Columns["RefSymbols"].AutoIncrement = true;
            TblSymbols.Columns["RefSymbols"].AutoIncrementSeed = -1;
            TblSymbols.Columns["RefSymbols"].AutoIncrementStep = -1;
            SetTemporaryKeys(TblGroup, "RefGroup");
            SetTemporaryKeys(TblIODevice, "RefDevice");
            SetTemporaryKeys(TblInstOfDevice, "RefInstance");
            SetTemporaryKeys(TblPoUs, "RefPOUs");

            PostFillInitialise(adapters, conn);

            Symbols = new SymbolTable(this, _logger);
            Groups = new GroupTable(this, _logger);
            Dimensions = new IsaGrafDimension(this, _logger);
            IsaParams = new IsaGrafParams(this, _logger);
            Libraries = new IsaGrafLibraries(this);
            Pous = new IsaGrafPouCollection(this, _fileSecurityWhitelist, _rtuLoader);
        }

        /// <summary>
        /// New rows take the keys the database gives next, so the rows that refer to them (I/O
        /// symbols, instances) still point at them once saved.
        /// </summary>
        private static void SetTemporaryKeys(DataTable table, string column)
        {
            var max = table.Compute("MAX([" + column + "])", "");
            table.Columns[column].AutoIncrement = true;
            table.Columns[column].AutoIncrementSeed = max is DBNull ? 1 : Convert.ToInt64(max) + 1;
            table.Columns[column].AutoIncrementStep = 1;
        }
    }
}
