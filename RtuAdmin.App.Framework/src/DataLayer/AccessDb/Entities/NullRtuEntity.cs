/*
 * An inert IRtuEntity. Its settable properties only store values, Id is always Guid.Empty, and
 * everything else comes from NullEntity.
 */
namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Entities
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    [SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
    public class NullRtuEntity : NullEntity, IRtuEntity
    {
        public int GroupId { get; set; }
        public int RtuAddress { get; set; }
        public RtuTypes RtuType { get; set; }
        public string Name { get; set; }
        public Guid Id
        {
            get { return Guid.Empty; }
        }

        public int SysId { get; set; }
        public string Description { get; set; }
    }
}
