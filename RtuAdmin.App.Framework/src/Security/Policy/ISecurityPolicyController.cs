/*
 * Merges a policy from an IXDocument and returns the current policy as an XDocument.
 */
using System.Xml.Linq;

namespace RtuAdmin.App.Framework.Security.Policy
{
    public interface ISecurityPolicyController
    {
        void Merge(IXDocument cipherFile);
        XDocument GetCurrentPolicyDocument();
    }
}
