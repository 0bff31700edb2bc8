/*
 * A live view of the item elements under a policy element, searched at any depth. Each enumeration
 * builds a new T for every matching element through the factory. Add and Remove edit the XML
 * directly, so their changes appear on the next enumeration.
 */
namespace RtuAdmin.App.Framework.Security.Policy
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    public class PolicyItemsXml<T> : IEnumerable<T> where T : class, IMergableXml<T>
    {
        private readonly XElement _element;
        private readonly string _elementName;
        private readonly Func<XElement, T> _factory;

        public PolicyItemsXml(XElement element, Func<XElement, T> factory, string elementName)
        {
            _element = element;
            _factory = factory;
            _elementName = elementName;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _element.Descendants(_elementName).Select(_factory).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void Remove(string username)
        {
            // Single throws InvalidOperationException when no item, or more than one, has that
            // name.
            _element.Descendants(_elementName).Single(x => x.Attribute("name").Value == username).Remove();
        }

        internal void Add(T activeUser)
        {
            // The XElement constructor copies the item's element, so the original stays where it
            // is and later edits to it do not appear here.
            _element.Add(new XElement(activeUser.Element));
        }
    }
}
