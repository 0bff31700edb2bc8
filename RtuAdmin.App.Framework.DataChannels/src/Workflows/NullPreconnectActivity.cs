using IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework.DataChannels.Workflows
{
    /// <summary>
    /// A Null Device class that does nothing and always returns Outcome.Completed.
    /// </summary>
    public class NullPreconnectActivity : NullActivity<Outcome>, IPreconnectActivity
    {
        public NullPreconnectActivity()
            : base(Outcome.Completed)
        {
            Name = "_PreNull";
        }

        public string Name { get; set; }
    }
}
