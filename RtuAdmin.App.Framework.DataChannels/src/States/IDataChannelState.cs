using RtuAdmin.App.Framework.StateControl;

namespace RtuAdmin.App.Framework.DataChannels.States
{
    /// <summary>
    /// A channel state: entered and left by the state controller, takes the channel commands, and
    /// hears the lower channel's state changes.
    /// </summary>
    public interface IDataChannelState : IState<ChangePropagationDirection>, IDataChannelStateControl,
        IStateListener<ChannelState>, ISynchronisable
    {
    }
}
