using System;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.LegacyInterop;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    /// <summary>
    /// A port model that belongs to no stored port. It keeps the RTU it was made for and the
    /// numbering values set on it, so port numbers can still be worked out; everything else is
    /// empty and changes are ignored.
    /// </summary>
    public class NullPortModel : IPortModel
    {
        public NullPortModel(IRtuModel rtu)
        {
            Rtu = rtu;
            Module = new NullComponentModel();
            SelectedProtocols = new SynchronisableBindingList<IPortProtocolModel>();
            PortName = string.Empty;
            LocationOnModule = string.Empty;
        }

        public EntityToken Token
        {
            get { return EntityToken.Null; }
        }

        public int PersistenceId { get; set; }

        public EntityState EntityState { get; set; }

        public bool IsDirty
        {
            get { return false; }
            set { }
        }

        public void OnChange(object state)
        {
        }

        public void Initialise()
        {
        }

        public void OnDeleted()
        {
        }

        public IDisposable GetUpdateScope()
        {
            return new NullDisposable();
        }

        public void HoldNotifications()
        {
        }

        public void ResumeNotifications()
        {
        }

        public bool IsSelfOrOwned(IEntity entity)
        {
            return Equals(entity);
        }

        public void Delete()
        {
        }

        public RTUPortType PortType { get; set; }

        public int PortNumber { get; set; }

        public int CardSlotNumber { get; set; }

        public PortCategory Category
        {
            get { return PortCategory.NotSpecified; }
        }

        public bool IsEthernet
        {
            get { return false; }
        }

        public bool IsSerial
        {
            get { return false; }
        }

        public string PortName { get; set; }

        public IRtuModel Rtu { get; set; }

        public IComponentModel Module { get; set; }

        public SynchronisableBindingList<IPortProtocolModel> SelectedProtocols { get; private set; }

        public string ConfigName
        {
            get { return string.Empty; }
        }

        public string ExtendedName
        {
            get { return string.Empty; }
        }

        public int ProcessorId { get; set; }

        public string LocationOnModule { get; set; }

        public int MajorLocationOnModule
        {
            get { return 0; }
        }

        public void SelectProtocol(RtuProtocolType protocol, int processorId)
        {
        }

        public void SetParam(string paramName, object value)
        {
        }

        public void UpdateFrom(IPort legacyPort)
        {
        }

        public void UpdateFrom(PortConfig legacyPortConfig)
        {
        }

        public void UpdateFrom(IRtuModel rtu, IComponentModel module, IPortData legacyPortData)
        {
        }

        public void Dispose()
        {
        }
    }
}
