/*
 * A named workflow activity that finishes with an Outcome.
 */
using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.DataChannels.Workflows
{
    public interface IPreconnectActivity : IActivity<Outcome>
    {
        string Name { get; }
    }
}
