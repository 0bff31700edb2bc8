/*
 * Installs a module, with or without a processor id, and removes it by processor id.
 */
namespace RtuAdmin.App.IsaGrafCs
{
    public interface IModuleIsaGraf
    {
        void Install();
        void Install(int processorId);
        void Remove(int processorId);
    }
}
