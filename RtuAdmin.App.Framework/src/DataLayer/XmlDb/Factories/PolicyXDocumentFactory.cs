/*
 * Creates a new document whose only content is an empty "policies" root element; param is ignored.
 */
using System.Xml.Linq;

namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Factories
{
    public class PolicyXDocumentFactory : IFactory<XDocument>
    {
        public XDocument Create(object param = null)
        {
            var doc = new XDocument();

            var element = new XElement("policies");
            doc.Add(element);

            return doc;
        }
    }
}
