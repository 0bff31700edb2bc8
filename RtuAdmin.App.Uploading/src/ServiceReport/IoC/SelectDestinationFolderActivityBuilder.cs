/*
 * Registers folder selection: a folder browser dialog built by its own nested subsystem, and one
 * shared SelectFolderActivity exposed as ISelectFolderActivity.
 */
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework.DotNetInterop;
using RtuAdmin.App.Framework.Workflows.Activities;

namespace RtuAdmin.App.Uploading.ServiceReport.IoC
{
    public class SelectDestinationFolderActivityBuilder : ISubsystemBuilder
    {
        public void Build(ISystemDefinition system)
        {
            system.HasSubsystem(new FolderBrowserBuilder()).Provides<IFolderBrowserDialog>();
            system.HasSingleton<SelectFolderActivity>().Provides<ISelectFolderActivity>();
        }
    }
}
