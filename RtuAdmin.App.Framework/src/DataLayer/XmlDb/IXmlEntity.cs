namespace RtuAdmin.App.Framework.DataLayer.XmlDb
{
    /// <summary>
    /// An entity whose data is held in an XML document.
    /// </summary>
    public interface IXmlEntity : IEntity
    {
    }
}
