/*
 * Registers the parts of the upload-configuration completion step. These are the system definition
 * itself, one shared completed activity, and completed-workflow rules built around that activity
 * and exposed as ICompletedWorkflowRules.
 */
using NDependencyInjection.interfaces;
using RtuAdmin.App.Uploading.Configuration.Workflow;

namespace RtuAdmin.App.Uploading.Configuration.IoC
{
    public class UploadConfigurationCompletedDialogBuilder : ISubsystemBuilder
    {
        public void Build(ISystemDefinition system)
        {
            system.HasInstance(system).Provides<ISystemDefinition>();
            system.HasSingleton<UploadConfigurationCompletedActivity>().Provides<UploadConfigurationCompletedActivity>();
            system.HasSingleton<CompletedWorkflowRules<UploadConfigurationCompletedActivity>>().Provides<ICompletedWorkflowRules>();
        }
    }
}
