/*
 * Appends empty section elements with the given name to a policy element and returns each one so
 * items can be added to it. Every call adds a new child, so using the same name twice gives two
 * sections.
 */
namespace RtuAdmin.App.Framework.DataLayer.XmlDb.Entities
{
    using System.Xml.Linq;

    public class XmlPolicyItemsWriter
    {
        private readonly XElement _policyElement;

        public XmlPolicyItemsWriter(XElement policyElement)
        {
            _policyElement = policyElement;
        }

        public XElement AddItemsSection(string sectionName)
        {
            var sectionElement = new XElement(sectionName);
            _policyElement.Add(sectionElement);
            return sectionElement;
        }
    }
}
