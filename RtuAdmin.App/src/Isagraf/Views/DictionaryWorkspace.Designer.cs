namespace RtuAdmin.App.Isagraf.Views
{
    using RtuAdmin.App.Framework;
    using RtuAdmin.App.Framework.Security.RBAC;
    using IxvoRio.NWorkflow;
    using global::Zalnemex.Utilities.Logging;
    using RtuAdmin.App.Isagraf.Views.Dictionary.ProtocolsTable;

    public partial class DictionaryWorkspace
    {
        private static string _filter = "";
    }
}
