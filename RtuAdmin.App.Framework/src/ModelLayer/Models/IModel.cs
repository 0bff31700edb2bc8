/*
 * Adds Delete to IEntity; the permission and backup-point models extend IEntity without it.
 */
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public interface IModel : IEntity
    {
        void Delete();
    }
}
