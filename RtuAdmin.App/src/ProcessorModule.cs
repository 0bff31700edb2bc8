/*
 * Marks a module as a processor: it overrides IsProcessor to return true and otherwise only
 * forwards both constructor forms, with or without an rtuid, to Module. The CP30 and G30 modules
 * derive from it and add their own primary and secondary rules.
 */
using System.Data;
namespace RtuAdmin.App
{
	public class ProcessorModule : Modules.Module
	{
	    #region Constructor
        public ProcessorModule(ToolboxProject project, DataRow devRow, Modules.ModuleCollection modules,
            global::Zalnemex.Utilities.Logging.ILogger logger, RtuAdmin.App.Framework.ModelLayer.Models.IComponentModel model,
            RtuAdmin.App.Framework.LegacyInterop.ILegacyEntitiesInterop legacyInterop)
            : base(project, devRow, modules, logger, model, legacyInterop)
		{
		}

        public ProcessorModule(ToolboxProject project, DataRow devRow, Modules.ModuleCollection modules, int rtuid,
            global::Zalnemex.Utilities.Logging.ILogger logger, RtuAdmin.App.Framework.ModelLayer.Models.IComponentModel model,
            RtuAdmin.App.Framework.LegacyInterop.ILegacyEntitiesInterop legacyInterop)
            : base(project, devRow, modules, rtuid, logger, model, legacyInterop)
		{
		}
	    #endregion
    

		public override bool IsProcessor()
		{
			return true;
		}
	}
}
