/*
 * Copies one RTU into a destination project, with its backplane, slots, components, IO scaling,
 * ports, protocols, network routes and parameters, by cloning DataRows table by table. It then
 * copies the RTU's IsaGraf processor folders and datasets. Duplicate runs the table copy on the
 * source project's dispatcher, and each Dupe step feeds the next with a Pair of source and
 * destination ids, so the order in DuplicateTB3 matters. The two processor Pairs are shared state:
 * Duplicate sets their Src, DupeComponent fills their Dest, and later steps and DataSetFiller read
 * them to remap processor ids. Most steps log their exceptions and let the copy carry on with
 * whatever rows were already created.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using NDependencyInjection.interfaces;
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.Controllers;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Views;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities;
using RtuAdmin.App.Utilities.Backups;
using RtuAdmin.App.Views.Ports;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App
{
    /// <summary>
    /// The processor Pairs are instance state, written during Duplicate and read by the later steps
    /// of that same call.
    /// </summary>
    internal class RtuDuplicator
    {
        /// <summary>
        /// Placeholder processor ids, one and two above Int32.MinValue, are written into copied
        /// component parameter names until the destination processor ids are known. Int32.MinValue
        /// itself is what the renaming code treats as no trailing number.
        /// </summary>
        private const int TempPriProcessorId = -2147483647;
        private const int TempSecProcessorId = -2147483646;
        private static readonly ILogger StaticLogger;
        /// <summary>
        /// Source and destination component ids of the primary processor. Duplicate sets Src, and
        /// DupeComponent sets Dest when it copies the matching component; either half stays null if
        /// never set.
        /// </summary>
        private readonly Pair _priProcessorId = new Pair();
        /// <summary>
        /// Same mapping for the secondary processor.
        /// </summary>
        private readonly Pair _secProcessorId = new Pair();
        /// <summary>
        /// Handed to DataSetFiller; when true, destination IsaGraf datasets are reopened from the
        /// copied files even if the source dataset is loaded.
        /// </summary>
        private readonly bool _forceLoadIsagrafFromFile;
        private readonly ILegacyEntitiesInterop _legacyEntitiesInterop;
        private readonly ILogger _logger;

        /// <summary>
        /// The logger is a child logger named for duplication.
        /// </summary>
        public RtuDuplicator(ILogger logger, ILegacyEntitiesInterop legacyEntitiesInterop, bool forceIsaGrafLoad = false)
        {
            _legacyEntitiesInterop = legacyEntitiesInterop;
            _forceLoadIsagrafFromFile = forceIsaGrafLoad;
            _logger = logger.GetChild("Duplicator");
        }

        static RtuDuplicator()
        {
            StaticLogger = ZenmezoLogger.GetRootLogger("Duplicator");
        }

        /// <summary>
        /// Creates a new project at path, copies the RTU into its default group, then saves and
        /// closes it synchronously before returning it. It uses none of the duplicator's instance
        /// state.
        /// </summary>
        public static ToolboxProject CreateProject(Rtu rtu, string path, IChangeListener<object> dictionaryChangedListener, PortConfigDialogFactory portConfigDialogFactory, ICurrentContextService contextService, IBackupService backupService, 
            IOwningWindow parent, INavigationController navigationController, Func<ISystemDefinition> getSystem, ISelectByDiscoveryController selectByDiscoveryController, IRtuLoader rtuLoader, IChangeListener<IProject> projectDirtyChangedListener, IProjectStateListener loadStateListener)
        {
            ToolboxProject proj = null;

            proj = ProjectCollection.CreateNewProject(path, new NullReport(), dictionaryChangedListener, portConfigDialogFactory, contextService, backupService, parent, navigationController, getSystem, selectByDiscoveryController, rtuLoader, projectDirtyChangedListener, loadStateListener);
            proj.Copy(rtu, proj.DefaultGroupId, false);
            proj.SynchronousSaveAndClose();
            return proj;
        }

        /// <summary>
        /// Returns the new RTU placed in destGroup of destProject, or null when no RTU row was
        /// created or the IsaGraf step reports failure. The whole sequence runs on the source
        /// project's dispatcher at highest priority, and Wait blocks until it finishes, so the
        /// caller gets the result synchronously.
        /// </summary>
        public Rtu Duplicate(Rtu srcRtu, ToolboxProject destProject, int destGroup)
        {
            Rtu destRtu = null;

            srcRtu.Project.Dispatcher.Invoke(() =>
            {
                // Src ids must be set before the table copy, because DupeComponent compares each
                // copied component id against them to fill the Dest halves.
                _priProcessorId.Src = srcRtu.PrimaryProcId;
                _secProcessorId.Src = srcRtu.SecondaryProcId;

                // A non-null row means at least the RTU row was created; later sub-steps may still
                // have logged failures.
                DataRow row = DuplicateTB3(srcRtu, destProject, destGroup);
                if (row != null)
                {
                    // The RTU model must exist before DuplicateIsaGraf, which reads the
                    // destination RTU's number and IsaGraf systems.
                    destRtu = destProject.Rtus.NewRtu(row, true);
                    
                    bool success = DuplicateIsaGraf(srcRtu, destRtu);
                    if (success)
                    {
                        // Refreshes the model only after the IsaGraf copy has finished.
                        destRtu.UpdateModel();
                    }
                    else
                    {
                        // delete the duplicated RTU
                        destProject.Rtus.Delete(destRtu);
                        // Nulling the result makes Duplicate report that no RTU was created.
                        destRtu = null;
                    }
                }
            }, CommandQueuePriority.Highest).Wait();
            return destRtu;
        }

        /// <summary>
        /// Copies only the first backplane row found for the source RTU, plus its parameters, and
        /// returns the source and destination BPIDs. With no backplane, or if an exception is
        /// logged before the ids are read, both halves stay null.
        /// </summary>
        private Pair DupeBP(ToolboxProject srcProj, ToolboxProject destProj, Pair rtuids)
        {
            Pair bpids = new Pair();

            try
            {
                // The filter is built by concatenating the source RTUID into a DataTable
                // expression.
                DataRow[] backPlanes = srcProj.Database.TblBp.Select("RTUID=" + rtuids.Src);
                if ((backPlanes != null) && (backPlanes.Length > 0))
                {
                    DataRow srcRow = backPlanes[0];

                    DataRow destRow = destProj.Database.TblBp.NewRow();
                    destRow["RTUID"] = rtuids.Dest;
                    destRow["BPType"] = srcRow["BPType"];
                    destRow["Name"] = srcRow["Name"];
                    destRow["BPNumber"] = srcRow["BPNumber"];
                    destProj.Database.TblBp.Rows.Add(destRow);

                    // The destination id is read back from the row after it is added; DupeSlot
                    // uses it as the parent key.
                    bpids.Src = srcRow["BPID"];
                    bpids.Dest = destRow["BPID"];

                    DataRow[] bpparams = srcProj.Database.TblBpParam.Select("ID=" + bpids.Src,
                                                                            "", DataViewRowState.CurrentRows);
                    foreach (DataRow bpparam in bpparams)
                    {
                        DataRow bpnewparam = destProj.Database.TblBpParam.NewRow();
                        bpnewparam["ID"] = bpids.Dest;
                        bpnewparam["Name"] = bpparam["Name"];
                        bpnewparam["Val"] = bpparam["Val"];
                        destProj.Database.TblBpParam.Rows.Add(bpnewparam);
                    }
                    // The new row is registered with the legacy entity layer only after its
                    // parameters have been added.
                    _legacyEntitiesInterop.BackPlanes.OnNew((int)bpids.Dest, destRow);
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception while copying back plane.", e);
            }
            return bpids;
        }

        /// <summary>
        /// Copies every component in each copied slot, parameters included, and returns parallel
        /// arrays of source and destination ComponentIDs in copy order, trimmed to the number
        /// copied. It also records the destination ids of the primary and secondary processors.
        /// Processor references in parameter names are rewritten through the placeholder ids.
        /// </summary>
        private Pair DupeComponent(ToolboxProject srcProj, ToolboxProject destProj, Pair slotids)
        {
            Pair compids = new Pair();

            // When DupeSlot found no slots and left the Pair empty, empty arrays are used so that
            // no components are copied.
            int[] srcSlotIds = (int[]) (slotids.Src) ?? new int[0];
            int[] destSlotIds = (int[]) (slotids.Dest) ?? new int[0];

            // Capacity is four entries per slot. A slot with more components would index past the
            // end and throw; the catch below logs it, and the placeholder swap after the loop is
            // then skipped.
            int[] srccompids = new int[srcSlotIds.Length*4]; // max of 4 components per slot
            int[] destcompids = new int[destSlotIds.Length*4];
            int count = 0;

            try
            {
                // The slot arrays are parallel, so destSlotIds[i] is the copy of srcSlotIds[i].
                for (int i = 0; i < srcSlotIds.Length; i++)
                {
                    DataRow[] components = srcProj.Database.TblComponent.Select("SlotID = " + srcSlotIds[i],
                                                                                "", DataViewRowState.CurrentRows);
                    if ((components != null) && (components.Length > 0))
                    {
                        for (int j = 0; j < components.Length; j++)
                        {
                            DataRow srcRow = components[j];

                            DataRow destRow = destProj.Database.TblComponent.NewRow();
                            destRow["SlotID"] = destSlotIds[i];
                            destRow["ComponentType"] = srcRow["ComponentType"];
                            destRow["Name"] = srcRow["Name"];
                            destRow["ComponentNumber"] = srcRow["ComponentNumber"];
                            destRow["Description"] = srcRow["Description"];
                            destProj.Database.TblComponent.Rows.Add(destRow);

                            srccompids[count] = (int) srcRow["ComponentID"];
                            destcompids[count] = (int) destRow["ComponentID"]; // needed for IoScaling

                            // When a processor component is copied, its new id becomes that
                            // processor's Dest, which NewProcessorId and DataSetFiller later rely
                            // on.
                            if (srccompids[count] == (int) _priProcessorId.Src)
                            {
                                _priProcessorId.Dest = destcompids[count];
                            }
                            if (srccompids[count] == (int) _secProcessorId.Src)
                            {
                                _secProcessorId.Dest = destcompids[count];
                            }

                            DataRow[] compparams = srcProj.Database.TblComponentParam.Select("ID=" + srccompids[count]);
                            foreach (DataRow param in compparams)
                            {
                                DataRow newparam = destProj.Database.TblComponentParam.NewRow();
                                newparam["ID"] = destcompids[count];

                                // A name whose trailing number matches neither processor gets 0 as
                                // its new trailing number.
                                int val = 0;
                                string oldName = (string) param["Name"];

                                // A result of Int32.MinValue counts as no trailing number, and
                                // such names are copied unchanged.
                                int num = StringUtil.GetEndNum(oldName);
                                string newName = (string)oldName.Clone();
                                if (num > Int32.MinValue)
                                {
                                    // A placeholder is written instead of the real id because the
                                    // processor component may not have been copied yet. Example:
                                    // with primary source id 12, a name ending in 12 ends in
                                    // TempPriProcessorId until the swap after the loop.
                                    if (num == (int)_priProcessorId.Src)
                                    {
                                        val = TempPriProcessorId;
                                    }
                                    if (num == (int)_secProcessorId.Src)
                                    {
                                        val = TempSecProcessorId;
                                    }
                                    newName = StringUtil.ReplaceEndNum(oldName, val);
                                }

                                newparam["Name"] = newName;
                                newparam["Val"] = param["Val"];
                                destProj.Database.TblComponentParam.Rows.Add(newparam);
                            }
                            // Each component is announced to the legacy layer after its parameters
                            // exist.
                            _legacyEntitiesInterop.Modules.OnNew(destcompids[count], destRow);
                            count++;
                        }
                    }
                }
                // Trims the arrays to the components actually copied, so DupeIoScaling and
                // DupePort loop only over real ids. For example, two slots give a capacity of 8,
                // and three copied components leave a length of 3.
                Array.Resize(ref srccompids, count);
                Array.Resize(ref destcompids, count);
                // Placeholders are swapped for the real destination ids only when both halves of a
                // Pair are set. If a processor component was never copied, its placeholder stays
                // in the names.
                if ((_priProcessorId.Src != null) && (_priProcessorId.Dest != null))
                {
                    destProj.Modules.ChangeProcessorId(TempPriProcessorId, (int)_priProcessorId.Dest);
                }
                if ((_secProcessorId.Src != null) && (_secProcessorId.Dest != null))
                {
                    destProj.Modules.ChangeProcessorId(TempSecProcessorId, (int)_secProcessorId.Dest);
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception while copying component.", e);
            }

            compids.Src = srccompids;
            compids.Dest = destcompids;
            return compids;
        }

        /// <summary>
        ///   For duping a router RTU.
        /// </summary>
        private void DupeNetworkList(IProject srcProj, IProject destProj, Pair rtuids)
        {
            try
            {
                // Each route row of the source RTU is copied under the new RTUID; a route tied to
                // an unmapped processor gets ProcessorId 0.
                DataRow[] networkDefs = srcProj.Database.TblNetworkList.Select("RTUID=" + rtuids.Src,
                                                                               "", DataViewRowState.CurrentRows);
                if ((networkDefs != null) && (networkDefs.Length > 0))
                {
                    for (int i = 0; i < networkDefs.Length; i++)
                    {
                        DataRow srcRow = networkDefs[i];
                        DataRow destRow = destProj.Database.TblNetworkList.NewRow();
                        destRow["RTUID"] = rtuids.Dest;
                        destRow["Target"] = srcRow["Target"];
                        destRow["System"] = srcRow["System"];
                        destRow["RouteType"] = srcRow["RouteType"];
                        destRow["Port"] = srcRow["Port"];
                        destRow["Retries"] = srcRow["Retries"];
                        destRow["Timeout"] = srcRow["Timeout"];
                        destRow["Address"] = srcRow["Address"];
                        destRow["Protocol"] = srcRow["Protocol"];
                        destRow["Cost"] = srcRow["Cost"];
                        // This relies on the Dest ids that DupeComponent recorded, so it must run
                        // after that step.
                        destRow["ProcessorId"] = NewProcessorId(srcRow);
                        destProj.Database.TblNetworkList.Rows.Add(destRow);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception while copying network list.", e);
            }
        }

        /// <summary>
        /// Copies IO scaling rows component by component, using the parallel id arrays from
        /// DupeComponent. Unlike the other steps, it rethrows after logging, so a failure here
        /// stops the rest of DuplicateTB3 and reaches its caller.
        /// </summary>
        private void DupeIoScaling(ToolboxProject srcProj, ToolboxProject destProj, Pair componentids)
        {
            // DupeComponent always sets both halves to arrays, possibly empty, so these casts see
            // arrays.
            int[] srcArr = (int[]) (componentids.Src);
            int[] destArr = (int[]) (componentids.Dest);

            try
            {
                for (int i = 0; i < srcArr.Length; i++)
                {
                    DataRow[] ioScaleDevs
                        = srcProj.Database.TblIoScaling.Select("ComponentID = " + srcArr[i],
                                                               "", DataViewRowState.CurrentRows);
                    if ((ioScaleDevs != null) && (ioScaleDevs.Length > 0))
                    {
                        for (int j = 0; j < ioScaleDevs.Length; j++)
                        {
                            DataRow srcRow = ioScaleDevs[j];
                            DataRow destRow = destProj.Database.TblIoScaling.NewRow();
                            destRow["ComponentID"] = destArr[i];
                            destRow["Enabled"] = srcRow["Enabled"];
                            destRow["Offset"] = srcRow["Offset"];
                            destRow["MinValue"] = srcRow["MinValue"];
                            destRow["MaxValue"] = srcRow["MaxValue"];
                            destRow["Units"] = srcRow["Units"];
                            destProj.Database.TblIoScaling.Rows.Add(destRow);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception while copying port data row", e);
                throw;
            }
        }

        /// <summary>
        /// Copies each component's ports and their parameters, remapping processor ids both in the
        /// ProcessorId column and in the trailing numbers of parameter names.
        /// </summary>
        private void DupePort(ToolboxProject srcProj, ToolboxProject destProj, Pair componentids)
        {
            int[] srcArr = (int[]) componentids.Src;
            int[] destArr = (int[]) componentids.Dest;

            try
            {
                for (int i = 0; i < srcArr.Length; i++)
                {
                    DataRow[] ports
                        = srcProj.Database.TblPort.Select("ComponentID = " + srcArr[i],
                                                          "", DataViewRowState.CurrentRows);
                    if ((ports != null) && (ports.Length > 0))
                    {
                        for (int j = 0; j < ports.Length; j++)
                        {
                            DataRow srcRow = ports[j];
                            DataRow destRow = destProj.Database.TblPort.NewRow();
                            destRow["ComponentID"] = destArr[i];
                            destRow["PortNumber"] = srcRow["PortNumber"];
                            destRow["PortType"] = srcRow["PortType"];
                            destRow["Timeout"] = srcRow["Timeout"];
                            destRow["Retries"] = srcRow["Retries"];

                            // A zero ProcessorId is kept as 0; any other value goes through
                            // NewProcessorId, which yields the mapped destination id or 0.
                            int srcProcId = (int) srcRow["ProcessorId"];
                            if (srcProcId == 0)
                                destRow["ProcessorId"] = 0;
                            else
                            {
                                destRow["ProcessorId"] = NewProcessorId(srcRow);
                            }
                            destRow["CardSlotNumber"] = srcRow["CardSlotNumber"];
                            destProj.Database.TblPort.Rows.Add(destRow);

                            int srcPortId = (int) srcRow["PortID"];
                            int destPortId = (int) destRow["PortID"];

                            DataRow[] portparams = srcProj.Database.TblPortParam.Select("ID=" + srcPortId);
                            foreach (DataRow param in portparams)
                            {
                                DataRow newparam = destProj.Database.TblPortParam.NewRow();
                                newparam["ID"] = destPortId;

                                string oldName = (string) param["Name"];
                                int num = StringUtil.GetEndNum(oldName);
                                string newName;
                                if (num > Int32.MinValue)
                                {
                                    // Example: with primary 12 mapped to 57, a name ending in 12
                                    // is renamed to end in 57, and one ending in 99 gets 0.
                                    int val = NewProcessorId(num);
                                    newName = StringUtil.ReplaceEndNum(oldName, val);
                                }
                                else
                                {
                                    newName = oldName;
                                }
                                // Parameters whose resulting name ends in ".0" are not copied.
                                // This drops names whose trailing number mapped to 0 when a dot
                                // precedes it.
                                if (!newName.EndsWith(".0"))
                                {
                                    newparam["Name"] = newName;
                                    newparam["Val"] = param["Val"];
                                    destProj.Database.TblPortParam.Rows.Add(newparam);
                                }
                            }
                            _legacyEntitiesInterop.Ports.OnNew(destPortId, destRow);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception while copying port data row", e);
            }
        }

        /// <summary>
        /// Copies the source RTU's protocol rows and their parameters under the new RTUID,
        /// remapping ProcessorId and copying parameter names verbatim. It then updates the legacy
        /// layer from the destination protocol model.
        /// </summary>
        private void DupeProtocol(ToolboxProject srcProj, ToolboxProject destProj, Pair rtuids)
        {
            try
            {
                // Protocols
                DataRow[] protocols = srcProj.Database.TblProtocol.Select("RTUID=" + rtuids.Src,
                                                                           "", DataViewRowState.CurrentRows);
                if ((protocols != null) && (protocols.Length > 0))
                {
                    for (int j = 0; j < protocols.Length; j++)
                    {
                        DataRow srcRow = protocols[j];
                        DataRow destRow = destProj.Database.TblProtocol.NewRow();
                        destRow["RTUID"] = rtuids.Dest;
                        destRow["ProtocolType"] = srcRow["ProtocolType"];
                        destRow["ProcessorId"] = NewProcessorId(srcRow);
                        destProj.Database.TblProtocol.Rows.Add(destRow);
                        int srcProtocolId = (int) srcRow["ProtocolId"];
                        int destProtocolId = (int) destRow["ProtocolId"];
                        DataRow[] protocolparams
                            = srcProj.Database.TblProtocolParam.Select("ID=" + srcProtocolId);
                        foreach (DataRow param in protocolparams)
                        {
                            DataRow newparam = destProj.Database.TblProtocolParam.NewRow();
                            newparam["ID"] = destProtocolId;
                            newparam["Name"] = param["Name"];
                            newparam["Val"] = param["Val"];
                            destProj.Database.TblProtocolParam.Rows.Add(newparam);
                        }
                        // The model lookup uses the new ProtocolId, so the row must already have
                        // been added.
                        var protocolModel = destProj.Repositories.Protocols.GetByPersistenceId(destProtocolId);
                        _legacyEntitiesInterop.Protocols.UpdateFrom(protocolModel, destRow);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception while copying slot protocol data row", e);
            }
        }

        /// <summary>
        /// Creates the destination RTU row with a unique name and address, copies its parameters,
        /// then resets two of them. destRow is set through ref as soon as it is created, so the
        /// caller receives it even if a later line here throws; it stays null only if creation
        /// itself fails.
        /// </summary>
        private Pair DupeRtuRow(Rtu srcRtu, ToolboxProject destProj, int destGroup, ref DataRow destRow)
        {
            var rtuPair = new Pair {Src = srcRtu.Id};

            try
            {
                // The name is made unique within destProj, and the same name is written later to
                // the isagrafname parameter.
                string name = destProj.Rtus.UniqueName(srcRtu.Name, 64, destProj);
                destRow = destProj.Database.TblRtu.NewRow();
                DataRow srcRow = srcRtu.DeviceRow;
                destRow["GroupId"] = destGroup;
                // The address comes from UniqueNumber applied to the source number. DataSetFiller
                // later reads both RTU numbers to readdress.
                destRow["RTUAddress"] = destProj.Rtus.UniqueNumber((int) srcRtu.Number);
                destRow["RTUType"] = srcRow["RtuType"];
                destRow["Name"] = name;
                destRow["SysID"] = srcRow["SysID"];
                destRow["Description"] = srcRow["Description"];
                destProj.Database.TblRtu.Rows.Add(destRow);

                // This RTUID is the parent key for the parameter rows and for DupeBP, DupeProtocol
                // and DupeNetworkList.
                rtuPair.Dest = destRow["RTUID"];

                DataRow[] srcRows = srcRtu.ParamTable.Select("ID=" + srcRtu.Id, "", DataViewRowState.CurrentRows);
                foreach (DataRow row in srcRows)
                {
                    DataRow destParamRow = destProj.Rtus.ParamTable.NewRow();
                    destParamRow["ID"] = rtuPair.Dest;
                    destParamRow["Name"] = row["Name"];
                    destParamRow["Val"] = row["Val"];
                    destProj.Rtus.ParamTable.Rows.Add(destParamRow);
                }

                // Update RtuModel.IsaGrafName
                DataRow[] paramrows = destProj.Rtus.ParamTable.Select(string.Format("ID={0} AND Name='isagrafname'", rtuPair.Dest));
                // This throws if the copied parameters have no isagrafname row; the catch then
                // logs it and skips the id reset and the OnNew call.
                paramrows[0]["Val"] = name;
                // The copy is an RTU of its own, so it gets its own id rather than the source's.
                DBParams.Set(destProj.Rtus.ParamTable, "id", (int) rtuPair.Dest, Guid.NewGuid().ToString());
                _legacyEntitiesInterop.Rtus.OnNew((int)rtuPair.Dest, destRow);
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception while copying RTU data row", e);
            }

            return rtuPair;
        }

        /// <summary>
        /// Copies every slot of the source backplane under the new BPID and returns parallel arrays
        /// of source and destination SlotIDs. With no slots, both halves stay null, which
        /// DupeComponent treats as empty.
        /// </summary>
        private Pair DupeSlot(ToolboxProject srcProj, ToolboxProject destProj, Pair bpids)
        {
            Pair slotids = new Pair();

            try
            {
                DataRow[] slots = srcProj.Database.TblSlot.Select("BPID=" + bpids.Src, "", DataViewRowState.CurrentRows);
                if ((slots != null) && (slots.Length > 0))
                {
                    int[] srcids = new int[slots.Length];
                    int[] destids = new int[slots.Length];
                    // The arrays are attached before the loop, so a logged exception midway
                    // returns partly filled arrays holding zeros in the unfilled places.
                    slotids.Src = srcids;
                    slotids.Dest = destids;

                    for (int i = 0; i < slots.Length; i++)
                    {
                        DataRow srcRow = slots[i];
                        DataRow destRow = destProj.Database.TblSlot.NewRow();
                        destRow["BPID"] = bpids.Dest;
                        destRow["SlotNumber"] = srcRow["SlotNumber"];
                        destProj.Database.TblSlot.Rows.Add(destRow);

                        srcids[i] = (int) srcRow["SlotID"];
                        destids[i] = (int) destRow["SlotID"];
                        _legacyEntitiesInterop.Slots.OnNew(destids[i], destRow);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception while copying slot data row", e);
            }
            return slotids;
        }

        /// <summary>
        /// Runs a DataSetFiller on the source project's dispatcher and waits for it; the filler
        /// shares this instance's processor Pairs. The method returns true whenever the fill
        /// returns, because DataSetFiller logs its own failures.
        /// </summary>
        private bool DuplicateIsaGraf(Rtu srcRtu, Rtu destRtu)
        {
            var filler = new DataSetFiller(srcRtu, destRtu, _priProcessorId, _secProcessorId, _logger) {ForceLoadFromFile = _forceLoadIsagrafFromFile};
            srcRtu.Project.Dispatcher.Invoke(filler.DoFill, CommandQueuePriority.Highest).Wait();
            return true;
        }

        /// <summary>
        /// Runs the table copy steps in dependency order: RTU row, backplane, slots, components,
        /// then component children (IO scaling, ports) and RTU children (protocols, network list).
        /// Ports, protocols and network routes need the processor Dest ids that DupeComponent sets,
        /// so they must stay after it.
        /// </summary>
        private DataRow DuplicateTB3(Rtu srcRtu, ToolboxProject destProj, int destGroup)
        {
            DataRow destRow = null;

            var srcProj = (ToolboxProject) srcRtu.Project;
            var rtuids = DupeRtuRow(srcRtu, destProj, destGroup, ref destRow);
            var bpids = DupeBP(srcProj, destProj, rtuids);
            var slotids = DupeSlot(srcProj, destProj, bpids);
            var componentids = DupeComponent(srcProj, destProj, slotids);
            DupeIoScaling(srcProj, destProj, componentids);
            DupePort(srcProj, destProj, componentids);
            DupeProtocol(srcProj, destProj, rtuids);
            DupeNetworkList(srcProj, destProj, rtuids);
            return destRow;
        }

        /// <summary>
        /// Reads the row's ProcessorId and maps it through the int overload.
        /// </summary>
        private int NewProcessorId(DataRow row)
        {
            int oldId = (int) row["ProcessorId"];
            return NewProcessorId(oldId);
        }

        /// <summary>
        /// Maps a source processor id to its copy. 0 stays 0; the primary or secondary source id
        /// maps to that processor's Dest when both halves are set; anything else becomes 0.
        /// Example: with primary 12→57 and secondary 13→58, 13 gives 58 and 40 gives 0.
        /// </summary>
        private int NewProcessorId(int oldId)
        {
            if (oldId == 0) return 0;

            if ((_priProcessorId.Src != null) && (_priProcessorId.Dest != null) && (oldId == (int) _priProcessorId.Src))
            {
                return (int) _priProcessorId.Dest;
            }

            if ((_secProcessorId.Src != null) && (_secProcessorId.Dest != null) && (oldId == (int) _secProcessorId.Src))
            {
                return (int) _secProcessorId.Dest;
            }

            return 0;
        }

        /// <summary>
        ///   This class cuts down on the number of anonymous delegates being instantiated. 
        /// </summary>
        protected class DataSetFiller
        {
            /// <summary>
            /// Source and destination RTU numbers, captured at construction and passed to the
            /// readdress call after loading.
            /// </summary>
            private readonly int _destNumber;
            private readonly Rtu _destRtu;
            private readonly ILogger _logger;
            /// <summary>
            /// These are the same Pair instances the duplicator holds, so the Dest values set by
            /// DupeComponent are visible here.
            /// </summary>
            private readonly Pair _priProcessorId;
            private readonly Pair _secProcessorId;
            private readonly int _srcNumber;
            private readonly Rtu _srcRtu;
            /// <summary>
            /// When true, the destination dataset is reopened from the copied folder even if the
            /// source dataset is open in memory.
            /// </summary>
            public bool ForceLoadFromFile;

            public DataSetFiller(Rtu srcRtu, Rtu destRtu, Pair priProcessorId, Pair secProcessorId, ILogger logger)
            {
                _srcRtu = srcRtu;
                _srcNumber = (int) _srcRtu.Number;
                _destRtu = destRtu;
                _destNumber = (int) destRtu.Number;
                _priProcessorId = priProcessorId;
                _secProcessorId = secProcessorId;
                _logger = logger;
            }

            /// <summary>
            /// Runs both fills on the source project's dispatcher and blocks until they finish.
            /// Update scopes are held on the source and then the destination project, and the
            /// primary is filled before the secondary.
            /// </summary>
            public void DoFill()
            {
                _srcRtu.Project.Dispatcher.Invoke(() =>
                {
                    using (_srcRtu.Project.GetUpdateScope())
                    {
                        using (_destRtu.Project.GetUpdateScope())
                        {
                            DoFill(_priProcessorId, RedundancyLevel.Primary);
                            DoFill(_secProcessorId, RedundancyLevel.Secondary);
                        }
                    }
                }, CommandQueuePriority.Highest).Wait();
            }

            /// <summary>
            /// Copies one processor's IsaGraf project folder and dataset from source to
            /// destination. It returns without filling when the source has no system for the id,
            /// when the destination folder already exists outside the temp folder, or when any
            /// lookup throws. An unset Src or Dest makes the unboxing cast throw, which lands in
            /// the same catch.
            /// </summary>
            private void DoFill(Pair processorIds, RedundancyLevel redund)
            {
                bool procfolderexists = true;

                IIsaGrafDataSet srcDs = null;
                IIsaGrafDataSet destDs = null;
                IsaGrafSystem srcSystem = null;
                IsaGrafSystem destSystem = null;

                try
                {
                    srcSystem = _srcRtu.IsaGraf.IsaSysCollection.Get((int) processorIds.Src);
                    if (srcSystem == null)
                    {
                        return;
                    }
                    destSystem = _destRtu.IsaGraf.GetIsaSystem((int) processorIds.Dest);

                    string srcPath = srcSystem.GetFolder(IsaFolder.ProjectFolder);
                    string destPath = destSystem.GetFolder(IsaFolder.ProjectFolder);
                    // The folder is copied only if the destination folder is missing or lies under
                    // the project temp folder. An existing folder elsewhere is left untouched, and
                    // no fill happens.
                    if (!Directory.Exists(destPath) || destPath.StartsWith(ProjectCollection.Tempfolder))
                    {
                        procfolderexists = FileUtil.CopyDirectory(srcPath, destPath);
                    }
                    else
                    {
                        procfolderexists = false;
                        return;
                    }

                    srcDs = _srcRtu.IsaGraf.FindIsaDataSet((int)processorIds.Src);
                    destDs = _destRtu.IsaGraf.FindIsaDataSet((int)processorIds.Dest);
                }
                catch (Exception e)
                {
                    _logger.ErrorException("Exception during fill.", e);
                    return;
                }

                // The fill goes ahead only if the folder copy succeeded and a destination dataset
                // was found.
                if (procfolderexists && (destDs != null))
                {
                    try
                    {
                        // An open source dataset is copied in memory. Otherwise, or when forced,
                        // the destination dataset is marked closed and reopened synchronously from
                        // the just-copied files.
                        if (_srcRtu.LoadState == LoadState.Open && !ForceLoadFromFile)
                        {
                            destDs.FillFromDataSet(srcDs.DataSet, destSystem);
                        }
                        else
                        {
                            destDs.LoadState = LoadState.Closed;
                            destDs.SynchronousOpen(destSystem, new NullCompletedListener<IIsaGrafDataSet>());
                        }
                        _readdressDelegate dsFillDelegate = FinishDoFill;
                        // WaitWhileLoading calls FinishDoFill with destDs as its argument once
                        // loading ends.
                        destDs.WaitWhileLoading(ToolboxApplication.RootForm, dsFillDelegate, new object[] {destDs});
                    }
                    catch (Exception e)
                    {
                        _logger.ErrorException("Exception during fill.", e);
                    }
                }
            }

            /// <summary>
            /// Readdresses the destination's MultiSym from the source RTU number to the destination
            /// number for the destination processor. Failures are logged and not rethrown.
            /// </summary>
            private void DoKFReaddress(IsaGrafDataSet ds)
            {
                try
                {
                    _destRtu.IsaGraf.MultiSym.ReAddressKingfisher(_srcNumber, _destNumber, _destRtu.ProcessorId);
                }
                catch (Exception e)
                {
                    _logger.ErrorException("Exception during KF readdress.", e);
                }
            }

            /// <summary>
            /// Callback after the destination dataset loads: it readdresses first, then refreshes
            /// the root form's menus.
            /// </summary>
            private void FinishDoFill(IsaGrafDataSet ds)
            {
                DoKFReaddress(ds);
                ToolboxApplication.RootForm.SetMenus();
            }

            /// <summary>
            /// Delegate shape for the callback passed to WaitWhileLoading.
            /// </summary>
            private delegate void _readdressDelegate(IsaGrafDataSet ds);
        }
    }
}
