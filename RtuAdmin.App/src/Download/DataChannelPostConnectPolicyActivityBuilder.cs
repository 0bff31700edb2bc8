/*
 * Registers in a dependency-injection system the services used after a data channel connects,
 * together with an ordered collection of post-connect activities. Each activity is added by a
 * small nested builder that binds it as a singleton IPostconnectActivity. The firmwareDownload
 * flag decides whether the securing warning step is included. The permission ID is registered as
 * PermissionID.
 */
using System.Linq;
using NDependencyInjection.interfaces;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels.Workflows;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework;
using RtuAdmin.App.Framework.ProtocolDrivers.Framework.PolicyDistribution;
using RtuAdmin.Users.Controllers;

namespace RtuAdmin.App.Download
{
    public class DataChannelPostConnectPolicyActivityBuilder : ISubsystemBuilder
    {
        private readonly bool _firmwareDownload;
        private readonly PermissionID _requiredPermissionId;

        public DataChannelPostConnectPolicyActivityBuilder(PermissionID requiredPermissionId, bool firmwareDownload)
        {
            _requiredPermissionId = requiredPermissionId;
            _firmwareDownload = firmwareDownload;
        }

        public void Build(ISystemDefinition system)
        {
            system.HasSingleton<AccessControllerFactory>().Provides<AccessControllerFactory>();

            // An empty in-memory file is registered as the IFile.
            system.HasInstance(new FileInMemory(new byte[0], "")).Provides<IFile>();
            system.HasSingleton<RtuConfigurationData>().Provides<RtuConfigurationData>();
            system.HasInstance(_requiredPermissionId).Provides<PermissionID>();

            // Builders are kept in this order: configuration read, policy read, the optional
            // securing warning, then merge, update, security improvement, access control and the
            // capability mismatch warning.
            var postconnectActivityBuilders =
                new ISubsystemBuilder[]
                {
                    new PostConnectActivityBuilder<PostConnectRtuConfigurationReadActivity, IPostconnectActivity>(),
                    new PostConnectActivityBuilder<PostConnectRtuPolicyReadActivity, IPostconnectActivity>()
                }.ToList();


            // With firmwareDownload true the collection holds seven activities; with false it
            // holds eight.
            if (!_firmwareDownload)
            {
                postconnectActivityBuilders.Add(
                    new PostConnectActivityBuilder<PostConnectWarnIfSecuringRtuActivity, IPostconnectActivity>());
            }

            postconnectActivityBuilders.AddRange(
                new ISubsystemBuilder[]
                {
                    new PostConnectActivityBuilder<PostConnectRtuPolicyMergeActivity, IPostconnectActivity>(),
                    new PostConnectActivityBuilder<PostConnectRtuPolicyUpdateActivity, IPostconnectActivity>(),
                    new PostConnectActivityBuilder<PostConnectImproveRtuSecurityActivity, IPostconnectActivity>(),
                    new PostConnectActivityBuilder<PostConnectAccessControlActivity, IPostconnectActivity>(),
                    new PostConnectActivityBuilder<PostConnectWarnIfCapabilityMismatchActivity, IPostconnectActivity>()
                }
                );

            system.HasCollection(postconnectActivityBuilders.ToArray()).Provides<IPostconnectActivity[]>();
        }


        /// <summary>
        /// T1 is the concrete activity and T2 is the service it is exposed as.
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
