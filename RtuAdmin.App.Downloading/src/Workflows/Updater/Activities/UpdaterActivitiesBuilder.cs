/*
 * Registers the updater activities with the dependency container. The status-file reader is bound
 * as the ITransactionActivity<IFile> that the monitor activity's constructor requests.
 */
using NDependencyInjection.interfaces;


namespace RtuAdmin.App.Downloading.Workflows.Updater.Activities
{
    public class UpdaterActivitiesBuilder : ISubsystemBuilder
    {
        public void Build(ISystemDefinition system)
        {
            // Registers the system definition as its own ISystemDefinition, so the types it builds
            // can take it as a constructor argument.
            system.HasInstance(system).Provides<ISystemDefinition>();

            system.HasFactory<ReadUpdateStatusFileActivity>().Provides<Framework.Transactions.ITransactionActivity<Framework.Files.IFile>>();

            system.HasFactory<MonitorUpdaterForCompletedSignalActivity>().Provides<MonitorUpdaterForCompletedSignalActivity>();
        }
    }
}
