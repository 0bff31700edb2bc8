/*
 * Represents a CP30 processor module. When the RTU has more than one processor, it decides whether
 * it is primary or secondary from its slot. It writes its own section of the CONFIG.TXT text. On
 * deletion it removes dependent table rows and its ISaGRAF project folder. Delete works in a fixed
 * order: protocol, port and network-list rows that point at this processor, then its params, then
 * the folder, and only then the base module deletion. The default timeout depends on the secondary
 * test, so the timeout stored as a default reflects the slot the module holds when
 * SetDefaultCp30Settings runs.
 */
using System;
using System.Text;
using System.Data;
using System.IO;
using System.Threading;
using RtuAdmin.App.IsaGrafCs;

namespace RtuAdmin.App.Components
{
	public class Cp30Module : ProcessorModule
	{
        #region Fields
        /// <summary>
        /// Used only by DeleteDirectory, to log each failed delete attempt before it is retried.
        /// </summary>
        private readonly global::Zalnemex.Utilities.Logging.ILogger _logger;
        #endregion
	
	    #region Constructor
        public Cp30Module(ToolboxProject project, DataRow devRow, Modules.ModuleCollection modules,
            global::Zalnemex.Utilities.Logging.ILogger logger, RtuAdmin.App.Framework.ModelLayer.Models.IComponentModel model,
            RtuAdmin.App.Framework.LegacyInterop.ILegacyEntitiesInterop legacyInterop)
            : base(project, devRow, modules, logger, model, legacyInterop)
		{
		    _logger = logger;
		}

        /// <summary>
        /// Same as the other constructor, but passes an explicit rtuid to the base module.
        /// </summary>
        public Cp30Module(ToolboxProject project, DataRow devRow, Modules.ModuleCollection modules, int rtuid,
            global::Zalnemex.Utilities.Logging.ILogger logger, RtuAdmin.App.Framework.ModelLayer.Models.IComponentModel model,
            RtuAdmin.App.Framework.LegacyInterop.ILegacyEntitiesInterop legacyInterop)
            : base(project, devRow, modules, rtuid, logger, model, legacyInterop)
		{
		    _logger = logger;
		}
		#endregion


        #region Properties

        public int DefaultTimeout 
        { 
            get 
            {
                // A single processor or a primary one gets 500; a secondary processor in a
                // redundant RTU gets 2000, for example slot 0 of a two-processor RTU.
                int timeout = 500;                 // Default timeout (500ms)
                if (IsSecondaryProcessor())
                    timeout = 2000;             // Default slave timeout (2000ms)
                return timeout;
            } 
        }
        #endregion


        public override void Delete()
        {
            // Delete any data associated with this processor
            DeleteProcessorId(Project.Database.TblProtocol, Project.Database.TblProtocolParam, "ProtocolID");
            // Ports follow the same pattern as protocols: PortID is the key into the port param
            // table.
            DeleteProcessorId(Project.Database.TblPort, Project.Database.TblPortParam, "PortID");
            // The network list has no param table, so the nulls make DeleteProcessorId delete only
            // the rows themselves.
            DeleteProcessorId(Project.Database.TblNetworkList, null , null);
            
            // Remove any params
            DeleteParams(Id);
            DeleteISaGRAFFolder();
            // Runs last, after the dependent rows, params and folder have been removed.
            base.Delete ();     // Delete module params and module itself
        }
        #region Processor Methods
        public override bool IsPrimaryProcessor()
		{
			// With a single processor the module is always primary.
			bool primary = true;
			// For a redundant RTU, Slots 1,3,5.. are primary
			if (RTU.NumProcessors > 1)
			{
				// Slots start at 0, and adding 1 makes an even result mean primary: slot 0 gives 1
				// (odd, secondary), slot 1 gives 2 (primary), slot 3 gives 4 (primary).
				int processorSlot = GetSlotNumber() + 1;	
				// Integer division drops the remainder, so x / 2 * 2 equals x only when x is even.
				primary = processorSlot / 2 * 2 == processorSlot;			
			}
			return primary;
		}

		public override bool IsSecondaryProcessor()
		{
			bool secondary = false;
			// For a redundant RTU, Slots 0,2,4.. are secondary
			if (RTU.NumProcessors > 1)
			{
				int processorSlot = GetSlotNumber() + 1;	
				// This is the exact negation of the test in IsPrimaryProcessor, so in a redundant
				// RTU each slot is one or the other, never both.
				secondary = processorSlot / 2 * 2 != processorSlot;
			}
			return secondary;
		}
		#endregion


        #region ISaGRAF-related
        private void DeleteISaGRAFFolder()
        {
            // The deletion runs inside the project's update scope, which is disposed whether the
            // delete finishes or throws.
            using (IDisposable update = Project.GetUpdateScope())
            {
                // Finds the ISaGRAF system for this module's persistence id and deletes its whole
                // project folder.
                IsaGrafSystem isaSystem = Rtu.IsaGraf.GetIsaSystem(Model.PersistenceId);
                DeleteDirectory(isaSystem.IsaProjectPath);
            }
        }

        /// <summary>
        /// Deletes the tree bottom-up: files first, then each subfolder recursively, then the
        /// now-empty folder, because Directory.Delete with false refuses a non-empty folder.
        /// </summary>
        private void DeleteDirectory(string directory)
        {
            int retries = 0;
            while(true)
            {
                try
                {
                    var files = Directory.GetFiles(directory);
                    var subDirectories = Directory.GetDirectories(directory);

                    foreach (var file in files)
                    {
                        // Clears read-only and other attributes, which would otherwise make
                        // File.Delete fail.
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file); 
                    }
                
                    foreach (var subDirectory in subDirectories)
                    {
                        // Each subfolder has its own retry counter, so a deep tree can wait
                        // through more than 10 retries in total.
                        DeleteDirectory(subDirectory);
                    }
                
                    Directory.Delete(directory, false);
                }
                catch (IOException ex)
                {
                    _logger.WarnException("Problem deleting folder.", ex);
                    // Allows up to 11 attempts in all, the first plus 10 retries 250 ms apart,
                    // before the IOException is rethrown. A missing folder raises
                    // DirectoryNotFoundException, which is an IOException, so it goes through the
                    // same retries. Other exception types are not caught.
                    if (++retries > 10)
                    {
                        throw;
                    }
                    Thread.Sleep(250);
                    continue;
                }
                // Reached only after a full pass with no exception.
                break;
            }
        }
        
        #endregion
        #region Private Methods

        /*  When a processor is deleted, any port/protocol data tables that refer to this processor must be deleted as well.
         *  (eg RTUProject.tblPort and RTUProject.tblPortParam)*/
		private void DeleteProcessorId(DataTable table, DataTable paramTable, string keyId)
        {
            // Matches rows whose ProcessorId column equals this module's Id.
            string filter = "ProcessorId = " + Id;
            DataRow[] rows = table.Select(filter);

            foreach (DataRow row in rows)
            {
                if (row.RowState != DataRowState.Deleted)
                {
                    // Text keyId must be the primary key of the (port, protocol, etc) table
                    // & the forign key of tables in the paramTable (tblPortParam, tblProtocolParam)
                    if (paramTable != null)
                    {
                        // keyId names the int column that holds the row's key; param rows whose
                        // ParamID equals it belong to this row.
                        int pkId = (int)row[keyId];
                        string filter2 = "ParamID = " + pkId;
                        DataRow[] rows2 = paramTable.Select(filter2);

                        foreach (DataRow row2 in rows2)
                        {
                            if (row2.RowState != DataRowState.Deleted)
                            {
                                // Param rows are marked deleted before their owner row.
                                row2.Delete();
                            }
                        }
                    }

                    row.Delete();
                }
            }
        }
        #endregion

        #region Processor Specific Methods
        // Builds the Processor specific section in the CONFIG.TXT file 
        protected override void MakeCP30ConfigText(StringBuilder confStr, string prefix, int processorId)
        {
            confStr.Append(prefix + "type = " + (int) this.Type + "\n");

            // Set the default parameters for a new CP30
            string desc = GetParam("timeout",0);
            // A missing or empty timeout is taken as a CP30 with no settings yet, and then all
            // five defaults are written, not just the timeout.
            if (desc == null || desc.Length == 0)
                SetDefaultCp30Settings();

            // Read again so a default that was just written is included, for example "timeout =
            // 2000" for a secondary processor.
            confStr.Append(prefix + "timeout = " + GetParam("timeout",0) + "\n");

            // Redundancy details
            if (RTU.HasRedundancy == true)
            {
                // These four redundancy lines appear only when the RTU has redundancy.
                confStr.Append(prefix + "synchroniseSymbols = " + GetIntParam("synchroniseSymbols", 1, this.Id) + "\n");
                confStr.Append(prefix + "synchroniseEvents = " + GetIntParam("synchroniseEvents", 1, this.Id) + "\n");
                confStr.Append(prefix + "ignoreModbusSymbols = " + GetParam("ignoreModbusSymbols", Id) + "\n");
                confStr.Append(prefix + "ignoreDNP3Symbols = " + GetParam("ignoreDNP3Symbols", Id) + "\n");
            }
        
            // A blank line ends this processor's section.
            confStr.Append("\n");
        }
        #endregion

        protected override void SetDefaultCp30Settings()
        {
            // The timeout default is 500, or 2000 for a secondary processor.
            SetParam("timeout", DefaultTimeout.ToString());
            SetParam("ignoreModbusSymbols", "0");
            SetParam("ignoreDNP3Symbols", "0");
            SetParam("synchroniseSymbols", "1");
            SetParam("synchroniseEvents", "1");
        }
    }
}
