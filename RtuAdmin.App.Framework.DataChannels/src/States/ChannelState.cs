/*
 * Enumerates data channel states and the narrower set of connection states.
 */
namespace RtuAdmin.App.Framework.DataChannels.States
{
    // state machine types
    public enum ChannelState
    {
        Unknown,
        Initial,
        Started,
        Opening,
        OpenDisconnected,
        OpenConnected,
        Closing,
        Stopped,
        ReadOnly,
        MustDisconnect
    }

    /// <summary>
    /// Stopped comes first here, so an unset ConnectionState reads as Stopped, while an unset
    /// ChannelState reads as Unknown.
    /// </summary>
    public enum ConnectionState
    {
        Stopped,
        Unknown,
        OpenConnected,
        OpenDisconnected,
        Closing,
        Started
    }
}
