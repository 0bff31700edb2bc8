/*
 * Produces an ITimer for the step whose name is passed in.
 */
namespace IxvoRio.NWorkflow.DotNetInterop
{
    public interface ITimerFactory
    {
        ITimer Create(string stepName);
    }
}
