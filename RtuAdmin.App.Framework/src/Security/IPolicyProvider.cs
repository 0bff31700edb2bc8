/*
 * Supplies a policy document as a LINQ to XML XDocument.
 */
using System.Xml.Linq;

namespace RtuAdmin.App.Framework.Security
{
    public interface IPolicyProvider
    {
        XDocument GetPolicyDocument();
    }
}
