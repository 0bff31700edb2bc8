namespace RtuAdmin.App.Framework.Security.Policy
{
    using System;
    using System.Globalization;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// A view over one element of a policy document. Values are kept in the element's attributes,
    /// so every change goes straight into the document.
    /// </summary>
    public abstract class PolicyXmlElementBase
    {
        protected PolicyXmlElementBase(XElement element)
        {
            Element = element;
        }

        public XElement Element { get; private set; }

        protected string GetString(string name)
        {
            var attribute = Element.Attribute(name);
            return attribute == null ? string.Empty : attribute.Value;
        }

        protected void SetString(string name, string value)
        {
            Element.SetAttributeValue(name, value ?? string.Empty);
        }

        protected bool GetBool(string name, bool defaultValue)
        {
            var attribute = Element.Attribute(name);
            return attribute == null ? defaultValue : XmlConvert.ToBoolean(attribute.Value);
        }

        protected void SetBool(string name, bool value)
        {
            Element.SetAttributeValue(name, XmlConvert.ToString(value));
        }

        protected int GetInt(string name, int defaultValue)
        {
            var attribute = Element.Attribute(name);
            return attribute == null ? defaultValue : int.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }

        protected void SetInt(string name, int value)
        {
            Element.SetAttributeValue(name, value.ToString(CultureInfo.InvariantCulture));
        }

        protected DateTime GetUtc(string name)
        {
            var attribute = Element.Attribute(name);
            return attribute == null
                ? DateTime.MinValue
                : XmlConvert.ToDateTime(attribute.Value, XmlDateTimeSerializationMode.Utc);
        }

        protected void SetUtc(string name, DateTime value)
        {
            Element.SetAttributeValue(name, XmlConvert.ToString(value, XmlDateTimeSerializationMode.Utc));
        }

        /// <summary>
        /// Takes over the other element's attributes and children, so this element holds the same
        /// values.
        /// </summary>
        protected void CopyFrom(PolicyXmlElementBase other)
        {
            Element.ReplaceAll(other.Element.Attributes(), other.Element.Elements());
        }

        /// <summary>
        /// Removes the element from the document.
        /// </summary>
        public void Delete()
        {
            if (Element.Parent != null)
            {
                Element.Remove();
            }
        }
    }
}
