/*
 * Wraps a PolicyItemsXml view of an XML element. Add ignores an item equal to one already listed.
 * Remove deletes the item element whose name attribute matches and throws unless exactly one
 * matches.
 */
namespace RtuAdmin.App.Framework.Security.Policy
{
    using System;
    using System.Linq;
    using System.Xml.Linq;
    using Utilities;

    public class MergableItemsListBase<T> where T : class, IMergableXml<T>, IEquatable<T>
    {
        private readonly string _itemElementName;

        protected MergableItemsListBase(XElement element, Func<XElement, T> factory, IClock clock, string itemElementName)
        {
            _itemElementName = itemElementName;
            Items = new PolicyItemsXml<T>(element, factory, _itemElementName);
        }

        public PolicyItemsXml<T> Items { get; private set; }

        public void Add(T other)
        {
            if (Items.Any(x => x.Equals(other)))
                return;
            Items.Add(other);
        }

        public void Remove(string username)
        {
            Items.Remove(username);
        }
    }
}
