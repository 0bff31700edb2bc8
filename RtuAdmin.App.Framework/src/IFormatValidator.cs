/*
 * Yes/no check of whether a name string has a valid format.
 */
using NWorkflow = IxvoRio.NWorkflow;

namespace RtuAdmin.App.Framework
{
    public interface IFormatValidator
    {
        bool IsValid(string name);
    }
}
