/*
 * Registers the report file pieces: a singleton ReportFile, a lazily loaded
 * ServiceReportFileFactory, which implements the IFactory<IFile> that ReportFile takes, and a
 * singleton filename generator.
 */
using NDependencyInjection.interfaces;

namespace RtuAdmin.App.Uploading.ServiceReport.IoC
{
    public class ServiceReportBuilder : ISubsystemBuilder
    {
        public void Build(ISystemDefinition system)
        {
            system.HasInstance(system).Provides<ISystemDefinition>();

            system.HasSingleton<ReportFile>().Provides<IReportFile>();
            system.HasFactory<ServiceReportFileFactory>().LazyLoads();
            system.HasSingleton<ServiceReportFilenameGenerator>().Provides<IServiceReportFilenameGenerator>();
        }
    }
}
