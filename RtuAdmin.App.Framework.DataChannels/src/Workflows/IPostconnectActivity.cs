/*
 * A named Outcome activity whose SetContext takes a data channel and returns an Outcome.
 */
using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataChannels;

namespace RtuAdmin.App.Framework.DataChannels.Workflows
{
    public interface IPostconnectActivity : IActivity<Outcome>
    {
        Outcome SetContext(IDataChannel dataChannel);

        string Name { get; }
    }
}
