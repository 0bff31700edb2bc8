/*
 * Extends a command with a Succeeded flag exposing its outcome.
 */
namespace RtuAdmin.App.Framework.Binding
{
    public interface IWinformCommandWithResult : IWinformCommand
    {
        bool Succeeded { get; }
    }
}
