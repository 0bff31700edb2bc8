/*
 * Extends IDeviceCollection with protocol lookup by RTU, type and processor, processor-id
 * renumbering, setup of pre-installed protocols, and helpers for unique names and numbers.
 */
namespace RtuAdmin.App.Framework.ModelLayer
{
    public interface IProtocolCollection : IDeviceCollection
    {
        void AddPreInstalledProtocols(int RTUID, int processorId, IRtu rtu);

        int GetProtocolId(int rtuId, RtuProtocolType protType, int processorId);

        void ChangeProcessorId(int oldId, int newId);

        bool CheckNameIsUnique(string name);

        string UniqueName(string rawPrefix, int maxLength, IProject project);

        int UniqueNumber(int startNum);
    }
}
