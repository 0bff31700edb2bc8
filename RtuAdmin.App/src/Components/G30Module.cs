/*
 * Defines a processor module that always reports itself as primary and never as secondary,
 * whatever its slot or the number of processors in the RTU. Both constructors forward their
 * arguments to ProcessorModule and keep the logger.
 */
using System.Data;

namespace RtuAdmin.App.Components
{
    public class G30Module : ProcessorModule
	{
	    #region Fields
        private readonly global::Zalnemex.Utilities.Logging.ILogger _logger;
        #endregion


        #region Construction
        public G30Module(ToolboxProject project, DataRow devRow, Modules.ModuleCollection modules, global::Zalnemex.Utilities.Logging.ILogger logger,
            RtuAdmin.App.Framework.ModelLayer.Models.IComponentModel model,
            RtuAdmin.App.Framework.LegacyInterop.ILegacyEntitiesInterop legacyInterop)
            : base(project, devRow, modules, logger, model, legacyInterop)
		{
		    _logger = logger;
		}

        /// <summary>
        /// Variant that passes an explicit rtuid to the base module.
        /// </summary>
        public G30Module(ToolboxProject project, DataRow devRow, Modules.ModuleCollection modules, int rtuid,
            global::Zalnemex.Utilities.Logging.ILogger logger, RtuAdmin.App.Framework.ModelLayer.Models.IComponentModel model,
            RtuAdmin.App.Framework.LegacyInterop.ILegacyEntitiesInterop legacyInterop)
            : base(project, devRow, modules, rtuid, logger, model, legacyInterop)
		{
		    _logger = logger;
		}
		#endregion
		

        public override bool IsPrimaryProcessor()
		{
            // No slot parity test is made, unlike the CP30 module.
            return true;
		}

        public override bool IsSecondaryProcessor()
		{
            return false;
		}
	}
}
