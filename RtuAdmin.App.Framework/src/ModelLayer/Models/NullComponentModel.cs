/*
 * Stands in for a component when there is none. Every operation does nothing, the token is
 * EntityToken.Null, IsProcessor is false and Rtu hands back a NullRtuModel, so callers can hold an
 * IComponentModel and call through it without null checks. GetUpdateScope returns a NullDisposable
 * so using-blocks around updates still compile and run.
 */
#region Imports

using System;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Utilities;

#endregion

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public class NullComponentModel : IComponentModel
    {
        public EntityToken Token
        {
            get { return EntityToken.Null; }
        }

        #region Implementation of IChangeListener<object>

        public void OnChange(object state)
        {
            ;
        }

        public int PersistenceId { get; set; }
        public DataLayer.EntityState EntityState { get; set; }

        #endregion

        public string Name { get; set; }
        public string Description { get; set; }
        public int ModuleNumber { get; set; }
        public ISlotModel Slot { get; private set; }
        /// <summary>
        /// A new NullRtuModel is built on every read, so two reads never return the same instance.
        /// </summary>
        public IRtuModel Rtu { get { return new NullRtuModel(); } }
        public RTUModuleType Type { get; set; }

        public IDisposable GetUpdateScope()
        {
            return new NullDisposable();
        }

        public void HoldNotifications()
        {
            ;
        }

        public void Initialise()
        {
            ;
        }

        public bool IsProcessor()
        {
            return false;
        }

        public void OnDeleted()
        {
            ;
        }

        public void ResumeNotifications()
        {
            ;
        }

        /// <summary>
        /// The class has no base type and does not override Equals, so this is reference equality:
        /// true only when entity is this very object.
        /// </summary>
        public bool IsSelfOrOwned(DataLayer.IEntity entity)
        {
            return Equals(entity);
        }

        /// <summary>
        /// Always reads as clean; assigning any value, even false, throws
        /// InvalidOperationException.
        /// </summary>
        public bool IsDirty { get { return false; } set { throw new InvalidOperationException(); } }
        public void Delete()
        {
            ;
        }

        public void SetParam(string paramName, object value)
        {
            ;
        }

        public void UpdateFrom(IModule module)
        {
            ;
        }
    }
}
