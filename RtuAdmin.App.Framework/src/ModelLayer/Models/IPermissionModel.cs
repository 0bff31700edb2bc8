/*
 * A read-only permission entry with a name, a PID string, a description and a typed PermissionID,
 * extending IEntity rather than IModel.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.ModelLayer.Repositories.Security;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public interface IPermissionModel : IEntity
    {
        string Name { get; }

        string PID { get; }

        string Description { get; }

        PermissionID Id { get; }
    }
}
