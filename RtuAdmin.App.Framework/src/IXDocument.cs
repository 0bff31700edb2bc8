/*
 * Stored XML document with Exists, Read, and a Write that returns an XDocument.
 */
using NWorkflow = IxvoRio.NWorkflow;
using System.Xml.Linq;

namespace RtuAdmin.App.Framework
{
    public interface IXDocument
    {
        bool Exists { get; }
        XDocument Write(XDocument document);
        XDocument Read();
    }
}
