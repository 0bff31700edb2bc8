/*
 * Extends IModel with a component's name, description, module number and RTUModuleType, links to
 * its slot and RTU models, a processor test, and a by-name parameter setter that takes an object
 * value.
 */
using RtuAdmin.App.Framework.Annotations;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public interface IComponentModel : IModel
    {
        string Name { get; set; }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        string Description { get; set; }

        int ModuleNumber { get; set; }

        ISlotModel Slot { get; }

        IRtuModel Rtu { get; }

        RTUModuleType Type { get; set; }

        bool IsProcessor();

        void SetParam(string paramName, object value);

        /// <summary>
        /// Updates the source using the values from 'module'.
        /// </summary>
        void UpdateFrom(IModule module);
    }
}
