/*
 * Holds an entity's notifications from construction until Dispose, which is reachable only through
 * IDisposable, for example in a using block.
 */
namespace RtuAdmin.App.Framework.DataLayer.AccessDb
{
    using System;

    public class HoldSubscriptionScope : IDisposable
    {
        private readonly IEntity _entity;

        public HoldSubscriptionScope(IEntity entity)
        {
            _entity = entity;
            _entity.HoldNotifications();
        }

        void IDisposable.Dispose()
        {
            _entity.ResumeNotifications();
        }
    }
}
