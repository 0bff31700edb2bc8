/*
 * Creates RTU models for the model layer, each one a new instance of unknown RTU type, wired to
 * the project, subscription service, logger and both repository sets held by the factory.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Factories
{
	public class RtuModelFactory : IEntityFactory<IRtuModel>
	{
		private readonly IEntityRepositories _entityRepositories;
		private readonly ILogger _logger;
		private readonly IProject _project;
		private readonly IModelRepositories _repositories;
		private readonly ISubscriptionService _subscriptionService;

		public RtuModelFactory(IProject project, IModelRepositories repositories, ISubscriptionService subscriptionService, IEntityRepositories entityRepositories, ILogger logger)
		{
			_project = project;
			_repositories = repositories;
			_subscriptionService = subscriptionService;
			_entityRepositories = entityRepositories;
			_logger = logger;
		}

		public IRtuModel Create(object param = null)
		{
			// The parameter is ignored; a fresh token is generated and passed to the token
			// overload.
			return Create(new EntityToken());
		}

		public IRtuModel Create(EntityToken token, object param = null)
		{
			// param is unused here too; the RTU type starts as Unknown whatever token is given.
			return new RtuModel(RtuTypes.Unknown, _project, _subscriptionService, _entityRepositories, _repositories, _logger, token);
		}
	}
}
