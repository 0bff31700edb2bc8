using IxvoRio.NWorkflow;
using RtuAdmin.App.Framework.DataChannels;

namespace RtuAdmin.App.Framework.DataChannels.Workflows
{
    /// <summary>
    /// A Null Device class that does nothing and always returns Outcome.Completed.
    /// </summary>
    public class NullPostconnectActivity : NullActivity<Outcome>, IPostconnectActivity
    {
        public NullPostconnectActivity()
            : base(Outcome.Completed)
        {
            Name = "_PostNull";
        }

        /// <summary>
        /// The channel is ignored and the step always reports Completed.
        /// </summary>
        public Outcome SetContext(IDataChannel dataChannel)
        {
            return Outcome.Completed;
        }

        public string Name { get; set; }
    }
}
