/*
 * Texts for failed, inconclusive and succeeded outcomes; only Inconclusive is settable.
 */
namespace RtuAdmin.App.Framework.DataChannels.Workflows
{
    public interface ICompletionText
    {
        string Failed { get; }
        string Inconclusive { get; set; }
        string Succeeded { get; }
    }
}
