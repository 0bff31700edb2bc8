/*
 * Layers the model repository contracts. The base adds events and holdable notifications, one
 * variant tracks the ids of the database entities behind its models, and another is tied to a
 * security policy and carries a next role id.
 */
using System.Collections.Generic;
using RtuAdmin.App.Framework.DataLayer;

namespace RtuAdmin.App.Framework.ModelLayer.Repositories
{
    public interface IModelFromDbEntityRepository<T> : IModelRepository<T>
    {
        /// <summary>
        /// The ids are held in an ISet, so each one appears at most once.
        /// </summary>
        ISet<long> DataEntityIds { get; }
    }

    public interface IModelFromXmlEntityRepository<T> : IModelRepository<T>
    {
        ISecurityPolicy SecurityPolicy { get; }
        int NextRoleId { get; set; }
    }

    public interface IModelRepository<T> : IRepositoryWithEvents<T>, IHoldableNotifier
    {
    }
}
