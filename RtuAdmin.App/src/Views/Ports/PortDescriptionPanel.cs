/*
 * Fills and reads the module, port-type and port-number drop-downs used to add or edit a port. The
 * constructor only stores the project, RTU, port, port lists and modules. A caller then runs
 * InitialiseEditPortForm or InitialiseAddPortForm to fill the lists, and later reads
 * SelectedModuleInfo, SelectedPortInfo and PortNumber. Numbers shown are one-based card slots:
 * each slot that the module's port-type count allows is listed, then slots already used by ports
 * are removed. Picking another module rebuilds the type and number lists when _createNew is set,
 * and picking another type updates the description label.
 */
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Ports;

namespace RtuAdmin.App.Views.Ports
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using Framework.ModelLayer.Models;

    /// <summary>
    /// Description for PortDescriptionPanel.
    /// </summary>
    public partial class PortDescriptionPanel : UserControl
    {
        /// <summary>
        /// Decides whether choosing another module rebuilds the port type and number lists; see
        /// CmbModuleSelectedIndexChanged.
        /// </summary>
        private readonly bool _createNew;
        /// <summary>
        /// Ports whose card slots are removed from the number list when the module comes from the
        /// port itself, both when editing and in the fixed-module add path.
        /// </summary>
        private readonly List<IPortData> _modPorts;
        /// <summary>
        /// Ports of the whole RTU, used to count used slots per module and to filter numbers once a
        /// module is picked from the list.
        /// </summary>
        private readonly List<IPortData> _rtuPorts;
        private readonly ModuleCollection _modules;
        private readonly IPortData _port;
        private readonly ToolboxProject _project;
        private readonly IRtu _rtu;

        public PortDescriptionPanel(ToolboxProject project, IRtu rtu, IPortData port, List<IPortData> modPorts, List<IPortData> rtuPorts, bool createNew, ModuleCollection modules)
        {
            this._project = project;
            this._rtu = rtu;
            this._port = port;
            this._modPorts = modPorts;
            this._rtuPorts = rtuPorts;
            this._createNew = createNew;
            this._modules = modules;
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();
        }

        public PortInfo SelectedPortInfo
        {
            get { return (PortInfo)this.cmbPortType.Items[this.cmbPortType.SelectedIndex]; }
        }

        /// <summary>
        /// Returns the selected one-based number, or 0 when the number list is empty.
        /// </summary>
        public int PortNumber
        {
            get
            {
                if (this.cmbPortNo.Items.Count > 0)
                {
                    return (int)this.cmbPortNo.Items[this.cmbPortNo.SelectedIndex];
                }
                else
                {
                    return 0;
                }
            }
        }

        public ModuleInfo SelectedModuleInfo
        {
            get { return (ModuleInfo)this.cmbModule.SelectedItem; }
        }

        /// <summary>
        /// Shows the existing port with its module and type locked. The number list keeps the
        /// port's own slot: ports in _modPorts with a different CardSlotNumber are removed, and
        /// those sharing this port's slot are skipped. Example: this port on slot 1, others on
        /// slots 0 and 2, four port types: the list 1 to 4 loses 1 and 3, leaving 2 and 4, and 2 is
        /// selected.
        /// </summary>
        public void InitialiseEditPortForm()
        {
            this.Text = "Edit Port";
            var moduleInfo = new ModuleInfo(this._port.ComponentId, this._port.ComponentType, this._port.ModuleName, this._port.SlotNumber);
            this.cmbModule.Items.Add(moduleInfo);
            // Setting SelectedIndex raises CmbModuleSelectedIndexChanged, which returns at once
            // unless _createNew is set.
            this.cmbModule.SelectedIndex = 0;
            this.cmbModule.Enabled = false;

            List<RTUPortType> compPortTypes = this._project.CompClass.GetCompPortTypesList(this._port.ComponentType);
            int modPortsMax = compPortTypes.Count;
            this.SetAllCardSlotsAsAvailable(modPortsMax);

            foreach (var portData in this._modPorts)
            {
                if (this._port.CardSlotNumber != portData.CardSlotNumber)
                {
                    this.RemoveFromAvailablePorts(portData);
                }
            }
                
            // The slot is zero-based and the list is one-based, so slot 1 is found as "2". If that
            // text is absent, FindStringExact gives -1 and nothing is selected.
            this.cmbPortNo.SelectedIndex = this.cmbPortNo.FindStringExact((this._port.CardSlotNumber + 1).ToString());

            // Onboard ports keep their number fixed.
            if (this._port.Onboard == true)
            {
                this.cmbPortNo.Enabled = false;
            }

            var getPortType = this._port.PortType;
            var getPortName = this._port.Name;
            var getPortDesc = this._port.Description;

            var portInfo = new PortInfo(getPortType, getPortName, getPortDesc);
            this.cmbPortType.Items.Add(portInfo);
            this.cmbPortType.SelectedIndex = 0;
            this.cmbPortType.Enabled = false;
        }

        public void InitialiseAddPortForm()
        {
            this.Text = "Add Port";

            // When ComponentId is not -10000, the port's own module is the only choice and numbers
            // are filtered by _modPorts. Otherwise each eligible module of the RTU is offered.
            if (this._port.ComponentId != -10000)
            {
                this.AddModuleInfo();
                this.AddAvailablePortNumbers();
            }
            else
            {
                DataTable modDataTable = this._rtu.GetModuleDataTable();
                foreach (DataRow row in modDataTable.Rows)
                {
                    // Starts true for each row. Only the processor checks below clear it, which
                    // keeps this module out of the list.
                    bool secondaryProcessorForDualRedundant = true;
                    Module mod = this._modules.GetModule(this._project, row);
                    if (mod.Type == RTUModuleType.MOD_OUTSERVERPROCESSOR)
                    {
                        if (this._rtu.RedundLevel == RedundancyLevel.Dual && mod.IsSecondaryProcessor())
                        {
                            secondaryProcessorForDualRedundant = false; //don't show second server option for dual
                        }

                        if (this._rtu.RedundLevel == RedundancyLevel.Legacy && mod.IsPrimaryProcessor())
                        {
                            secondaryProcessorForDualRedundant = false; //don't show primary server option for legacy
                        }
                    }

                    if (secondaryProcessorForDualRedundant)
                    {
                        List<RTUPortType> compPortTypes = this._project.CompClass.GetCompPortTypesList(mod.Type);
                        int maxModPortsForBoard = compPortTypes.Count;

                        // A module type with no port types offers no ports and is left out.
                        if (maxModPortsForBoard != 0)
                        {
                            var portsForCurrentBoard = this._rtuPorts.Where(x => x.ComponentId == mod.Id);
                            int mappedPortsForBoard =  portsForCurrentBoard.Select(x => x.CardSlotNumber).Distinct().Count();  // same port can have different protocols

                            // A module is listed only while it still has a free slot. Example:
                            // four port types and RTU ports on slots 0, 0 and 1 give 2 distinct
                            // used slots; 2 < 4, so it is shown. With slots 0 to 3 all used, it is
                            // not.
                            if (mappedPortsForBoard < maxModPortsForBoard)
                            {
                                var moduleInfo = new ModuleInfo(mod.Id, mod.Type, mod.Name, Convert.ToInt32(row["SlotNumber"]));
                                this.cmbModule.Items.Add(moduleInfo);
                            }
                        }
                    }
                }

                if (this.cmbModule.Items.Count > 0)
                {
                    // Setting index 0 raises CmbModuleSelectedIndexChanged, which fills the lists
                    // when _createNew is set. The calls below fill them in either case. If no
                    // module qualified, all three lists stay empty.
                    this.cmbModule.SelectedIndex = 0;
                    
                    // Adding port types and port numbers for the currently selected module
                    var moduleInfo = (ModuleInfo)this.cmbModule.SelectedItem;
                    this.AddPortTypes(moduleInfo.ComponentType);
                    this.AddPortNumbers(moduleInfo.ComponentID, moduleInfo.ComponentType);
                }
            }
        }

        /// <summary>
        /// Rebuilds the type list from a fixed set per module type. A type is kept only if the
        /// project has a row for it and the brand allows it. Sorting is turned off so entries
        /// appear in the order added here. Module types not in the switch give an empty, disabled
        /// list.
        /// </summary>
        public void AddPortTypes(RTUModuleType modType)
        {
            this.cmbPortType.Items.Clear();
            this.cmbPortType.Sorted = false;

            // A null array lets every type through in AddPortType.
            int[] displayablePorts = ToolboxApplication.Brand.DisplayablePorts(this._rtu.RtuType);
            switch (modType)
            {
                case RTUModuleType.MOD_MODBUS:
                case RTUModuleType.MOD_IPMODULE:
                    this.AddPortType(RTUPortType.ETHERNET, displayablePorts);
                    this.AddPortType(RTUPortType.SRFPORT, displayablePorts);
                    this.AddPortType(RTUPortType.IOPORT, displayablePorts);
                    this.AddPortType(RTUPortType.ARMLINK, displayablePorts);
                    this.AddPortType(RTUPortType.ARMSRF, displayablePorts);
                    this.AddPortType(RTUPortType.IECUSER1, displayablePorts);
                    this.AddPortType(RTUPortType.IECUSER2, displayablePorts);
                    this.AddPortType(RTUPortType.IECUSER3, displayablePorts);
                    this.AddPortType(RTUPortType.IECUSER4, displayablePorts);
                    this.AddPortType(RTUPortType.MPBCHANNEL, displayablePorts);
                    break;
                case RTUModuleType.MOD_OUTSERVERPROCESSOR:
                    this.AddPortType(RTUPortType.ETHERNET, displayablePorts);
                    this.AddPortType(RTUPortType.MODBUSTCPPORT, displayablePorts);
                    this.AddPortType(RTUPortType.SRFPORT, displayablePorts);
                    this.AddPortType(RTUPortType.IOPORT, displayablePorts);
                    this.AddPortType(RTUPortType.ARMLINK, displayablePorts);
                    this.AddPortType(RTUPortType.ARMSRF, displayablePorts);
                    this.AddPortType(RTUPortType.IECUSER1, displayablePorts);
                    this.AddPortType(RTUPortType.IECUSER2, displayablePorts);
                    this.AddPortType(RTUPortType.IECUSER3, displayablePorts);
                    this.AddPortType(RTUPortType.IECUSER4, displayablePorts);
                    this.AddPortType(RTUPortType.MPBCHANNEL, displayablePorts);
                    this.AddPortType(RTUPortType.IEC104MASTERPORT, displayablePorts);
                    this.AddPortType(RTUPortType.IEC101SLAVEPORT, displayablePorts);
                    this.AddPortType(RTUPortType.MODBUSTCPMASTERPORT, displayablePorts);
                    this.AddPortType(RTUPortType.IEC104SLAVEPORT, displayablePorts);
                    break;
                case RTUModuleType.MOD_OUTSERVERPROCESSOR2:
                    this.AddPortType(RTUPortType.DNP3PORTCFG, displayablePorts);
                    this.AddPortType(RTUPortType.DNP3MASTERPORT, displayablePorts);
                    this.AddPortType(RTUPortType.DNP3SLAVEPORT, displayablePorts);
                    break;
                case RTUModuleType.MOD_LX200MODULE:
                    this.AddPortType(RTUPortType.ETHERNET, displayablePorts);
                    this.AddPortType(RTUPortType.MODBUSTCPPORT, displayablePorts);
                    this.AddPortType(RTUPortType.SRFPORT, displayablePorts);
                    this.AddPortType(RTUPortType.IOPORT, displayablePorts);
                    this.AddPortType(RTUPortType.ARMLINK, displayablePorts);
                    this.AddPortType(RTUPortType.ARMSRF, displayablePorts);
                    this.AddPortType(RTUPortType.IECUSER1, displayablePorts);
                    this.AddPortType(RTUPortType.IECUSER2, displayablePorts);
                    this.AddPortType(RTUPortType.IECUSER3, displayablePorts);
                    this.AddPortType(RTUPortType.IECUSER4, displayablePorts);
                    this.AddPortType(RTUPortType.IEC104MASTERPORT, displayablePorts);
                    this.AddPortType(RTUPortType.IEC101SLAVEPORT, displayablePorts);
                    this.AddPortType(RTUPortType.MPBCHANNEL, displayablePorts);
                    this.AddPortType(RTUPortType.MODBUSTCPMASTERPORT, displayablePorts);
                    this.AddPortType(RTUPortType.IEC104SLAVEPORT, displayablePorts);
                    break;
                default:
                    break;
            }
            if (this.cmbPortType.Items.Count > 0)
            {
                // Selecting the first type raises CmbPortTypeSelectedIndexChanged, which shows
                // that type's description.
                this.cmbPortType.SelectedIndex = 0;
            }
            this.cmbPortType.Enabled = this.cmbPortType.Items.Count > 0;
        }

        #region Private

        public void Activated()
        {
            this.cmbPortType.Focus();
        }

        private void CmbPortTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            this.txtPortDesc.Text = ((PortInfo)this.cmbPortType.Items[this.cmbPortType.SelectedIndex]).Desc;
        }

        private void CmbModuleSelectedIndexChanged(object sender, EventArgs e)
        {
            // When _createNew is not set, the lists already filled are left as they are.
            if (!this._createNew)
            {
                return;
            }
            var moduleInfo = (ModuleInfo)this.cmbModule.SelectedItem;
            this.AddPortTypes(moduleInfo.ComponentType);
            this.AddPortNumbers(moduleInfo.ComponentID, moduleInfo.ComponentType);
        }

        /// <summary>
        /// Used when the module comes from the port itself. Numbers come from the port's component
        /// type, minus every slot in _modPorts (no slot is kept, unlike editing). The type list for
        /// that component type is then built.
        /// </summary>
        private void AddAvailablePortNumbers()
        {
            List<RTUPortType> compPortTypes = this._project.CompClass.GetCompPortTypesList(this._port.ComponentType);
            int modPortsMax = compPortTypes.Count;
            this.SetAllCardSlotsAsAvailable(modPortsMax);

            foreach (var portData in this._modPorts)
            {
                this.RemoveFromAvailablePorts(portData);
            }

            if (this.cmbPortNo.Items.Count > 0)
            {
                this.cmbPortNo.SelectedIndex = 0;
            }

            this.AddPortTypes(this._port.ComponentType);
        }

        private void AddModuleInfo()
        {
            var moduleInfo = new ModuleInfo(this._port.ComponentId, this._port.ComponentType, this._port.ModuleName , this._port.SlotNumber);
            this.cmbModule.Items.Add(moduleInfo);
            this.cmbModule.SelectedIndex = 0;
            this.cmbModule.Enabled = false;
        }

        /// <summary>
        /// For a module picked from the list, slots are removed only for RTU ports whose
        /// ComponentId matches, so ports of other modules do not affect its numbers.
        /// </summary>
        private void AddPortNumbers(int componentId, RTUModuleType compType)
        {
            List<RTUPortType> compPortTypes = this._project.CompClass.GetCompPortTypesList(compType);
            int modPortsMax = compPortTypes.Count;
            this.SetAllCardSlotsAsAvailable(modPortsMax);

            foreach (var portData in this._rtuPorts)
            {
                if (componentId == portData.ComponentId)
                {
                    this.RemoveFromAvailablePorts(portData);
                }
            }

            // The first free number is selected. With none left, the list stays empty and
            // PortNumber returns 0.
            if (this.cmbPortNo.Items.Count > 0)
            {
                this.cmbPortNo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Lists 1 to modPortsMax, one entry per port type of the module; for example, 3 types give
        /// 1, 2, 3.
        /// </summary>
        private void SetAllCardSlotsAsAvailable(int modPortsMax)
        {
            this.cmbPortNo.Items.Clear();
            for (int count = 0; count < modPortsMax; count++)
            {
                this.cmbPortNo.Items.Add(count + 1);
            }
        }

        private void RemoveFromAvailablePorts(IPortData portData)
        {
            // Converts the zero-based slot to its one-based entry. A slot already removed or
            // beyond the list is ignored, so the same slot appearing for several protocols does no
            // harm.
            var slotNumber = portData.CardSlotNumber + 1;
            if (cmbPortNo.FindStringExact(slotNumber.ToString()) != -1)
            {
                // Items are boxed ints, so Remove matches the entry by value.
                this.cmbPortNo.Items.Remove(slotNumber);
            }
        }

        private void AddPortType(RTUPortType portType, int[] brandPortTypes)
        {
            var portRow = this._project.PortClass.GetPortRow(portType);
            if (portRow != null)
            {
                // A null brand list places no brand limit. A port type with no project row is not
                // added.
                if (brandPortTypes == null || Array.IndexOf(brandPortTypes, (int)portType) >= 0)
                {
                    var portName = this._project.PortClass.GetPortName(portRow);
                    var desc = this._project.PortClass.GetDescription(portRow);
                    var portInfo = new PortInfo(portType, portName, desc);
                    this.cmbPortType.Items.Add(portInfo);
                }
            }
        }
        #endregion
    }
}
