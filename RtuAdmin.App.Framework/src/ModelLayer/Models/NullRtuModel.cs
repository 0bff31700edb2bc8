/*
 * Stands in for an RTU when there is none. Its token is EntityToken.Null, processor ids are 0, and
 * every update, notification and delete method does nothing. The constructor creates empty
 * PortPassThrus and SelectedProtocols lists, so these can be enumerated or bound without null
 * checks. Ports and Null are never assigned here and read as null.
 */
#region Imports

using System;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Utilities;

#endregion

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    public class NullRtuModel : IRtuModel
    {
        /// <summary>
        /// Both lists have private setters, so the constructor is the only place they get a value.
        /// </summary>
        public NullRtuModel()
        {
            PortPassThrus = new SynchronisableBindingList<IPortPassThruModel>();
            SelectedProtocols = new SynchronisableBindingList<IProtocolModel>();
        }

        public IRtuModel Null { get; private set; }
        /// <summary>
        /// Always reads as clean; assigning any value throws InvalidOperationException.
        /// </summary>
        public bool IsDirty { get { return false; } set { throw new InvalidOperationException(); } }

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

        #region Implementation of IRtuModel

        public IPortModel[] Ports { get; private set; }
        public SynchronisableBindingList<IPortPassThruModel> PortPassThrus { get; private set; }

        /// <summary>
        /// Returns 0 whatever the redundancy level; the overload below does the same.
        /// </summary>
        public int GetProcessorId()
        {
            return 0;
        }

        public bool IsSelfOrOwned(DataLayer.IEntity entity)
        {
            // With no base type and no Equals override, this is true only when entity is this same
            // object.
            return Equals(entity);
        }

        #endregion

        public string Name { get; set; }
        public RedundancyLevel RedundLevel { get; private set; }
        public bool Mirrored { get; set; }
        public SynchronisableBindingList<IProtocolModel> SelectedProtocols { get; private set; }

        public int GetProcessorId(RedundancyLevel redundancyLevel)
        {
            return 0;
        }

        public RtuTypes RtuType { get; set; }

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

        public void OnDeleted()
        {
            ;
        }

        public string Description { get; set; }

        public void ResumeNotifications()
        {
            ;
        }

        public void UpdateFrom(IRtu legacyRtu)
        {
            ;
        }

        public Guid Id { get; set; }

        public void OnParameterSet(string paramName, object value)
        {
            ;
        }

        public void Delete()
        {
            ;
        }
    }
}
