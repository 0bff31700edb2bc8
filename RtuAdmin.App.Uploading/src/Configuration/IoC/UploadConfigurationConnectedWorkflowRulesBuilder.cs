/*
 * Registers the rules that run once a data channel is connected: the upload workflow as a shared
 * IUploadConfigurationWorkflow, and a factory that builds the file activity.
 */
using NDependencyInjection.interfaces;
using RtuAdmin.App.Uploading.Configuration.Workflow;

namespace RtuAdmin.App.Uploading.Configuration.IoC
{
    public class UploadConfigurationConnectedWorkflowRulesBuilder : ISubsystemBuilder
    {
        public void Build(ISystemDefinition system)
        {
            // Registering the definition as its own instance is what satisfies the
            // ISystemDefinition constructor argument of UploadConfigurationWorkflow.
            system.HasInstance(system).Provides<ISystemDefinition>();
            // A factory registration rather than a singleton, so each request for the file
            // activity yields a new instance.
            system.HasFactory<UploadConfigurationFileActivity>().Provides<UploadConfigurationFileActivity>();
            system.HasSingleton<UploadConfigurationWorkflow>().Provides<IUploadConfigurationWorkflow>();
        }
    }
}
