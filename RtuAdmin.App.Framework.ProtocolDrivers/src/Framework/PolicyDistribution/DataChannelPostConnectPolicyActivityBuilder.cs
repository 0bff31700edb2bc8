/*
 * Builds the container for the security policy steps run after a data channel connects. It
 * registers state the steps share: an empty in-memory file, one RtuConfigurationData and the
 * required permission. It then registers seven activity types as singletons, collected as
 * IPostconnectActivity[] in this order: configuration read, policy read, warning, merge, update,
 * security improvement and access control. ConnectAndRunDependentWorkflowBuilder wraps this array
 * in its sequential activity.
 */
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;

namespace RtuAdmin.App.Framework.ProtocolDrivers.Framework.PolicyDistribution
{
    public class DataChannelPostConnectPolicyActivityBuilder : ISubsystemBuilder
    {
        private readonly PermissionID _requiredPermissionId;

        public DataChannelPostConnectPolicyActivityBuilder(PermissionID requiredPermissionId)
        {
            _requiredPermissionId = requiredPermissionId;
        }

        public void Build(ISystemDefinition system)
        {
            system.HasInstance(new FileInMemory(new byte[] { }, ""))
                .Provides<IFile>();
            // A singleton, so the configuration read activity and any other step taking
            // RtuConfigurationData share the same instance.
            system.HasSingleton<RtuConfigurationData>().Provides<RtuConfigurationData>();
            system.HasInstance(_requiredPermissionId).Provides<PermissionID>();
            system.HasCollection(new ISubsystemBuilder[]
                {
                    new PostConnectActivityBuilder<PostConnectRtuConfigurationReadActivity, IPostconnectActivity>(),
                    new PostConnectActivityBuilder<PostConnectRtuPolicyReadActivity, IPostconnectActivity>(),
                    new PostConnectActivityBuilder<PostConnectWarnIfSecuringRtuActivity, IPostconnectActivity>(),
                    new PostConnectActivityBuilder<PostConnectRtuPolicyMergeActivity, IPostconnectActivity>(),
                    new PostConnectActivityBuilder<PostConnectRtuPolicyUpdateActivity, IPostconnectActivity>(),
                    new PostConnectActivityBuilder<PostConnectImproveRtuSecurityActivity, IPostconnectActivity>(),
                    new PostConnectActivityBuilder<PostConnectAccessControlActivity, IPostconnectActivity>()
                }).Provides<IPostconnectActivity[]>();
        }

        /// <summary>
        /// Registers T1 as a singleton exposed as T2, which lets each activity class join the
        /// IPostconnectActivity collection.
        /// </summary>
        private class PostConnectActivityBuilder<T1, T2> : ISubsystemBuilder
        {
            public void Build(ISystemDefinition system)
            {
                system.HasSingleton<T1>().Provides<T2>();
            }
        }
    }
}
