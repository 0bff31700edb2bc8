/*
 * Builds protocol drivers; each factory is identified by a name.
 */
namespace RtuAdmin.App.Framework.DataChannels.ProtocolDrivers
{
    public interface IProtocolDriverChannelFactory
    {
        string Name { get; }

        IProtocolDriver Create();
    }
}
