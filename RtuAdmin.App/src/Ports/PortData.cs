/*
 * Describes one RTU port as a value object. It can be built from a port model alone, from a live
 * port together with its module, RTU and project, or copied from another IPortData. It also serves
 * as the numbering model for a PortNumberingCalculator, which stores LocationOnModule on its
 * behalf. The Ethernet properties read and write through PortConfig only when PortConfig is
 * exactly a PortConfigEthernet.
 */
#region

using System;
using System.ComponentModel;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;

#endregion

namespace RtuAdmin.App.Ports
{
    /// <summary>
    /// Value objects representing a port. 
    /// </summary>
    public class PortData : IPortData, IPortNumberingModel
    {
        /// <summary>
        /// Built with this object as its model, and it holds LocationOnModule, so it has to exist
        /// before LocationOnModule is assigned.
        /// </summary>
        private readonly PortNumberingCalculator _portNumberingCalculator;

        public PortData(IPortModel model)
        {
            Model = model;
            _portNumberingCalculator = new PortNumberingCalculator(this);
        }

        /// <summary>
        /// Chaining to the model constructor first creates the calculator, so the LocationOnModule
        /// assignment below works.
        /// </summary>
        public PortData(IPort port) : this(port.Model)
        {
            var module = port.Module;
            var rtu = port.RTU;

            ComponentId = port.ParentId;

            if (module != null)
            {
                ComponentType = module.Type;
                ModuleName = module.Name;

                if (module.Slot != null)
                {
                    // Stored one less than the module's slot number, and ToString adds the one
                    // back; module slot 3 is stored as 2 and shown as "Slot 3". Without a module
                    // or slot, it stays 0.
                    SlotNumber = module.Slot.SlotNumber - 1;
                }
            }

            // Looks up the port class row for this port type; Description and Onboard are cast
            // from it. The project must be a ToolboxProject, or the cast throws.
            var row = ((ToolboxProject) port.Project).PortClass.GetPortRow(port.PortType);
            ProcessorId = port.ProcessorId;
            // Only ports on a processor module take the RTU's redundancy level. Any other module,
            // or a missing module, gives Unknown.
            if (module != null && module.IsProcessor())
            {
                RedundLevel = rtu.RedundLevel;
            }
            else
            {
                RedundLevel = RedundancyLevel.Unknown;
            }
            Description = (string) row["Description"];
            Name = port.Name;
            PortId = port.Id;
            PortType = port.PortType;
            PortNumber = port.Number.Value;
            LocationOnModule = port.LocationOnModule;
            CardSlotNumber = port.CardSlotNumber;
            Category = port.Category;
            Onboard = (bool) row["Onboard"];
            Timeout = port.Timeout;
            Retries = port.Retries;

            // Done after every other field is set, since this object itself is passed to the
            // lookup.
            PortConfig = port.Project.Ports.GetPortConfig(this);
        }

        public PortData(IPortData portData)
        {
            ComponentId = portData.ComponentId;
            ComponentType = portData.ComponentType;
            Description = portData.Description;
            Name = portData.Name;
            ModuleName = portData.ModuleName;
            PortId = portData.PortId;

            PortType = portData.PortType;
            PortNumber = portData.PortNumber;
            SlotNumber = portData.SlotNumber;
            CardSlotNumber = portData.CardSlotNumber;
            Category = portData.Category;
            Onboard = portData.Onboard;
            Timeout = portData.Timeout;
            Retries = portData.Retries;

            // The calculator is created after the copied fields are set.
            _portNumberingCalculator = new PortNumberingCalculator(this);
        }

        public PortCategory Category { get; set; }

        /// <summary>
        /// RTU Module this port resides in. example: the advanced node's processor 
        /// </summary>
        public int ComponentId { get; set; }

        /// <summary>
        /// RTU Module type this port resides in.
        /// </summary>
        public RTUModuleType ComponentType { get; set; }

        /// <summary>
        /// User description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Module this port resides. Example: SUB DNP
        /// </summary>
        public string ModuleName { get; set; }

        /// <summary>
        /// Port name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Browsable(false) hides this derived flag from property grids.
        /// </summary>
        [Browsable(false)]
        public bool IsEthernet
        {
            get
            {
                // Depends only on Category, so a port can count as Ethernet here while Ethernet
                // below is null because its config is of another type.
                return (Category == PortCategory.Ethernet) ||
                    (Category == PortCategory.IpNetwork) ||
                    (Category == PortCategory.Passthru);
            }
        }

        [DisplayName("Onboard")]
        public bool Onboard { get; set; }

        public PortConfig PortConfig { get; set; }

        /// <summary>
        /// Unique ID from Database
        /// </summary>
        [DisplayName("Port ID")]
        public int PortId { get; set; }

        /// <summary>
        /// Reads and writes go to the numbering calculator, not to a field on this object.
        /// </summary>
        [DisplayName("Port Location on Module")]
        public string LocationOnModule
        {
            get
            {
                return _portNumberingCalculator.LocationOnModule;
            }
            set { _portNumberingCalculator.LocationOnModule = value; }
        }

        [DisplayName("Port Card Slot Number")]
        public int CardSlotNumber { get; set; }

        /// <summary>
        /// Port Type.
        /// </summary>
        [DisplayName("Port Type")]
        public RTUPortType PortType { get; set; }

        /// <summary>
        /// Browsable(false) hides this from property grids.
        /// </summary>
        [Browsable(false)]
        public int ProcessorId { get; set; }

        /// <summary>
        /// If the ComponentType = Advanced Node Processor or Communications Processor, then this may be SINGLE or QUAD.
        /// </summary>
        public RedundancyLevel RedundLevel { get; set; }

        /// <summary>
        /// From database.
        /// </summary>
        public int Retries { get; set; }

        /// <summary>
        /// The position the module resides in.. bottom to top.
        /// </summary>
        public int SlotNumber { get; set; }

        /// <summary>
        /// From database.
        /// </summary>
        public int Timeout { get; set; }

        [DisplayName("Port Number")]
        public int PortNumber { get; set; }

        public IPortModel Model { set; get; }

        #region Ethernet Port

        /// <summary>
        /// Returns null when the config is not Ethernet, and the setter then has no effect; NetMask
        /// behaves the same way.
        /// </summary>
        public string IpAddress 
        {
            get
            {
                string ipAddr = null;
                if (this.Ethernet != null)
                {
                    ipAddr = this.Ethernet.IPAddress;
                }
                return ipAddr;
            }
            set
            {
                if (this.Ethernet != null)
                {
                    this.Ethernet.IPAddress = value;
                }
            }
        }

        public string NetMask
        {
            get
            {
                string netMask = null;
                if (this.Ethernet != null)
                {
                    netMask = this.Ethernet.NetMask;
                }
                return netMask;
            }
            set
            {
                if (this.Ethernet != null)
                {
                    this.Ethernet.NetMask = value;
                }
            }
        }

        private PortConfigEthernet Ethernet
        {
            get
            {
                PortConfigEthernet portConfigEthernet = null;
                // An exact type match, so a subclass of PortConfigEthernet is not accepted.
                // PortConfig must be set before IpAddress or NetMask is used; if it is null,
                // GetType throws.
                if (this.PortConfig.GetType().Equals(typeof(PortConfigEthernet)))
                {
                    portConfigEthernet = (PortConfigEthernet)this.PortConfig;
                }
                return portConfigEthernet;
            }
        }

        #endregion Ethernet Port

        public override string ToString()
        {
            // For example, module "SUB DNP", SlotNumber 0, location "A" and name "P1" give "SUB
            // DNP, Slot 1, Port A, P1".
            var location = _portNumberingCalculator.LocationOnModule;
            var name = ModuleName + ", Slot " + (SlotNumber + 1) + ", Port " + location + ", " + Name;
            return name;
        }
    }
}
