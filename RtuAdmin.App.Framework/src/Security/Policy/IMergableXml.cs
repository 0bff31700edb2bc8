/*
 * Item backed by an XElement, with a UTC last-edit time and a deleted flag, that merges another T
 * and returns a bool.
 */
using System;
using System.Xml.Linq;

namespace RtuAdmin.App.Framework.Security.Policy
{
    public interface IMergableXml<T>
    {
        DateTime LastEditedUtc { get; }
        bool Deleted { get; }
        XElement Element { get; }

        bool Merge(T userToMerge);
    }
}
