/*
 * Registers the service report services as singletons: ServiceReportFileFactory as the IFile
 * factory, the filename generator, and ReportFile as IReportFile. All consumers therefore share
 * one report file.
 */
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Files;

namespace RtuAdmin.App.Uploading.ServiceReport.IoC
{
    public class ServiceReportBuilder : ISubsystemBuilder
    {
        public void Build(ISystemDefinition system)
        {
            system.HasSingleton<ServiceReportFileFactory>().Provides<IFactory<IFile>>();
            system.HasSingleton<ServiceReportFilenameGenerator>().Provides<IServiceReportFilenameGenerator>();
            system.HasSingleton<ReportFile>().Provides<IReportFile>();
        }
    }
}
