/*
 * Registers the workflow that ConnectAndRunDependentWorkflowBuilder runs over the data channel,
 * together with the ServiceReportWriter that workflow's final activity uses.
 */
using NDependencyInjection.interfaces;
using RtuAdmin.App.Uploading.ServiceReport.Workflow;

namespace RtuAdmin.App.Uploading.ServiceReport.IoC
{
    public class UploadServiceReportConnectedWorkflowRulesBuilder : ISubsystemBuilder
    {
        public void Build(ISystemDefinition system)
        {
            system.HasInstance(system).Provides<ISystemDefinition>();

            system.HasSingleton<ServiceReportWriter>().Provides<IServiceReportWriter>();

            system.HasSingleton<UploadingServiceReportWorkflow>().Provides<IUploadServiceReportWorkflow>();
        }
    }
}
