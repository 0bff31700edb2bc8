/*
 * Basic lifecycle commands: start with a state listener, open, close, stop.
 */
namespace RtuAdmin.App.Framework.DataChannels.States
{
    public interface IDataChannelStateControl
    {
        void Close();
        void Open();
        void Start(IStateListener<ChannelState> stateListener);
        void Stop();
    }
}
