/*
 * Rtu entity data (group, address, type, name, SysId and description) plus a read-only Guid
 * identity, and a listener for change notifications.
 */
using System;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Entities
{
    public interface IRtuEntity : IEntity, IChangeListener<object>
    {
        int GroupId { get; set; }
        int RtuAddress { get; set; }
        RtuTypes RtuType { get; set; }
        string Name { get; set; }
        int SysId { get; set; }
        string Description { get; set; }
        Guid Id { get; }
    }
}
